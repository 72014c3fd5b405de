/*
 * Gives an application the follow and favourite id arrays and owner id of IDirectoryObjectEx; each
 * stays null until set.
 */
using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An application with its social links.
    /// </summary>
    [Serializable]
    public class ApplicationEx : Application, IDirectoryObjectEx
    {
        public int[] Favorites { get; set; }
        public int[] Following { get; set; }
        public int[] Followers { get; set; }
        public int[] Favorited { get; set; }
        public int? OwnerId { get; set; }
    }
}

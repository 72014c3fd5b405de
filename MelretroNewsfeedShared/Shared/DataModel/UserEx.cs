using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A user with its social links.
    /// </summary>
    [Serializable]
    public class UserEx : User, IDirectoryObjectEx
    {
        public int[] Favorites { get; set; }
        public int[] Following { get; set; }
        public int[] Followers { get; set; }
        public int[] Favorited { get; set; }
        public int? OwnerId { get; set; }
    }
}

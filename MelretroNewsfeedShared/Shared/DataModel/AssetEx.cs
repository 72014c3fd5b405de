using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An asset with its social links and the ids of the applications that monitor it.
    /// </summary>
    [Serializable]
    public class AssetEx : Asset, IDirectoryObjectEx
    {
        public int[] Applications { get; set; }
        public int[] Favorites { get; set; }
        public int[] Following { get; set; }
        public int[] Followers { get; set; }
        public int[] Favorited { get; set; }
        public int? OwnerId { get; set; }
    }
}

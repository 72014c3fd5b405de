using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An object a user has as a favourite.
    /// </summary>
    [Serializable]
    public class Favorite
    {
        public int ObjectId { get; set; }
        /// <summary>"User", "Application" or "Asset".</summary>
        public string ObjectType { get; set; }
        public string ObjectAlias { get; set; }
        public int ObjectImageId { get; set; }
    }
}

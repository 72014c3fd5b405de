using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An asset of an application that a user may reach, and the user's rights on it.
    /// </summary>
    [Serializable]
    public class ApplicationAsset
    {
        public int AppId { get; set; }
        /// <summary>The asset's directory id.</summary>
        public int PulseId { get; set; }
        /// <summary>The asset's id in the application.</summary>
        public int? AppAssetId { get; set; }
        public Permission Rights { get; set; }
    }
}

using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// How long the Newsfeed repository keeps its content before grooming removes it.
    /// </summary>
    [Serializable]
    public class GroomingInfo
    {
        /// <summary>Days a story and its comments are kept.</summary>
        public int RetentionDays { get; set; }
    }
}

using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An application registered with the Newsfeed platform, and whether it may post.
    /// </summary>
    [Serializable]
    public class ApplicationStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
    }
}

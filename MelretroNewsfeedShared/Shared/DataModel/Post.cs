using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A new story, posted by a user to an object's wall.
    /// </summary>
    [Serializable]
    public class Post
    {
        public int FromUserId { get; set; }
        public int ToUserId { get; set; }
        public Importance Importance { get; set; }
        public string Text { get; set; }
        public DateTime UTCPublished { get; set; }
        public string Vars { get; set; }
    }
}

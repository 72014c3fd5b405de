using System;
using System.Collections.Generic;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// One entry of a story: a comment, or an activity message such as a like.
    /// </summary>
    [Serializable]
    public class StoryComment
    {
        /// <summary>The story (post) the entry belongs to.</summary>
        public int PostId { get; set; }
        public int CommentId { get; set; }
        public int FromUserId { get; set; }
        public string FromUserName { get; set; }
        public DirectoryObjectType FromObjectType { get; set; }
        public int FromImageId { get; set; }
        public string Text { get; set; }
        public DateTime UTCPublished { get; set; }
        public ActivityType Activity { get; set; }
        public Importance Importance { get; set; }
        /// <summary>Ids of the users who like the entry.</summary>
        public List<int> Likes { get; set; }
    }
}

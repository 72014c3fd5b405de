using System;
using System.Collections.Generic;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A story: its opening post (CommentId is the post's own entry), where it was posted, its counts
    /// and, when read on its own, its comments.
    /// </summary>
    [Serializable]
    public class Story : StoryComment
    {
        public int ToUserId { get; set; }
        public string ToUserName { get; set; }
        /// <summary>The application that posted the story; 0 for a user's post.</summary>
        public int ApplicationId { get; set; }
        /// <summary>Placeholder values of the text, as &lt;Vars&gt;&lt;Var name="$x"&gt;value&lt;/Var&gt;&lt;/Vars&gt;.</summary>
        public string Vars { get; set; }
        public int NumberComments { get; set; }
        public int NumberUpdates { get; set; }
        /// <summary>Ids of the users who follow the story.</summary>
        public int[] Follows { get; set; }
        /// <summary>Whether the reading user has bookmarked the story.</summary>
        public bool IsBookmarked { get; set; }
        public List<StoryComment> Comments { get; set; }
    }
}

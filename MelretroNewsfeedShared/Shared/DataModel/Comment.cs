/*
 * Carries a new comment's fields: the story it joins (PostId), its author, importance, text, UTC
 * publish time and placeholder values.
 */
using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A new comment on a story.
    /// </summary>
    [Serializable]
    public class Comment
    {
        public int PostId { get; set; }
        public int FromUserId { get; set; }
        public Importance Importance { get; set; }
        public string Text { get; set; }
        public DateTime UTCPublished { get; set; }
        public string Vars { get; set; }
    }
}

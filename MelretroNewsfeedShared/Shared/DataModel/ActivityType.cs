namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// What a story or a comment records.
    /// </summary>
    public enum ActivityType
    {
        /// <summary>Text posted by a user or an application.</summary>
        Post,
        SharedLink,
        /// <summary>An alert an application received from a monitored server.</summary>
        AlertReceived,
        StoryLike,
        StoryUnlike
    }
}

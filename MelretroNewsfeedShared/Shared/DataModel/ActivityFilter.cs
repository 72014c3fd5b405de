namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// Which entries of a story to read: comments (Popsicles), activity messages such as likes, or both.
    /// </summary>
    public enum ActivityFilter
    {
        Both,
        Popsicles,
        ActivityMessages
    }
}

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// Order (and selection) of a list of stories: all by date, or only those from applications,
    /// from people, or about databases (assets).
    /// </summary>
    public enum StoryOrder
    {
        ByDateCreated,
        ByApplication,
        ByPeople,
        ByDatabase
    }
}

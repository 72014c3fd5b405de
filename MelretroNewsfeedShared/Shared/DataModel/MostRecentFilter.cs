namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// Which stories of a user's feed to read: all, or only those from applications, users or about
    /// databases (assets).
    /// </summary>
    public enum MostRecentFilter
    {
        All,
        Application,
        Users,
        Database
    }
}

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// The kind of a directory object. Instance selects the assets that are SQL Server instances.
    /// </summary>
    public enum DirectoryObjectType
    {
        User,
        Application,
        Asset,
        Tag,
        Service,
        Instance
    }
}

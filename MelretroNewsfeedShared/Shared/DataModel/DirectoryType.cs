namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A section of the directory, as a whole.
    /// </summary>
    public enum DirectoryType
    {
        Applications
    }
}

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// The kind of an asset.
    /// </summary>
    public enum AssetType
    {
        Unknown,
        /// <summary>A SQL Server instance.</summary>
        Instance
    }
}

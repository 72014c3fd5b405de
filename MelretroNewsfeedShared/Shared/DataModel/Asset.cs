using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// Something an application monitors, such as a SQL Server instance. Name is its instance name.
    /// </summary>
    [Serializable]
    public class Asset : DirectoryObject
    {
        public AssetType AssetType { get; set; }
    }
}

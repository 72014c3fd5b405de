using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Core.Interface
{
    /// <summary>
    /// Makes the objects a directory read returns; the caller names the factory, and so whether it
    /// gets plain objects or objects with their social links (IDirectoryObjectEx).
    /// </summary>
    public interface IDirectoryObjectFactory
    {
        /// <summary>A new, empty object of the kind (Instance gives an asset).</summary>
        DirectoryObject Create(DirectoryObjectType type);
    }
}

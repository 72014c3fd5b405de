/*
 * Turns a DirectoryObjectType into a new instance of the matching directory class; each call
 * builds a fresh object, so callers never share one.
 */
using System;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Core.Interface
{
    /// <summary>
    /// Makes plain directory objects: User, Application, Asset.
    /// </summary>
    [Serializable]
    public class DefaultDirectoryObjectFactory : IDirectoryObjectFactory
    {
        public DirectoryObject Create(DirectoryObjectType type)
        {
            switch (type)
            {
                case DirectoryObjectType.User:
                    return new User();
                case DirectoryObjectType.Application:
                    return new Application();
                case DirectoryObjectType.Asset:
                // Instance has no class of its own here: it falls through to the Asset branch, so
                // asking for an Instance yields an Asset.
                case DirectoryObjectType.Instance:
                    return new Asset();
                default:
                    // Any other value, including an integer cast to the enum that no case lists,
                    // throws instead of returning null.
                    throw new NotSupportedException(String.Format("No directory object of type {0} is made.", type));
            }
        }
    }
}

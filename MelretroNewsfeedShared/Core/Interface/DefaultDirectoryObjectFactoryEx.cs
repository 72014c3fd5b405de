/*
 * Maps types to objects the same way as DefaultDirectoryObjectFactory but builds the Ex classes,
 * so swapping one IDirectoryObjectFactory for the other changes only which classes callers get
 * back.
 */
using System;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Core.Interface
{
    /// <summary>
    /// Makes directory objects with their social links: UserEx, ApplicationEx, AssetEx.
    /// </summary>
    [Serializable]
    public class DefaultDirectoryObjectFactoryEx : IDirectoryObjectFactory
    {
        public DirectoryObject Create(DirectoryObjectType type)
        {
            switch (type)
            {
                case DirectoryObjectType.User:
                    return new UserEx();
                case DirectoryObjectType.Application:
                    return new ApplicationEx();
                case DirectoryObjectType.Asset:
                // As in the plain factory, Instance shares the Asset branch and yields an AssetEx.
                case DirectoryObjectType.Instance:
                    return new AssetEx();
                default:
                    // Unlisted types throw rather than return null.
                    throw new NotSupportedException(String.Format("No directory object of type {0} is made.", type));
            }
        }
    }
}

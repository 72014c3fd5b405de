/*
 * Abstract base that gives User, Application and Asset the five IDirectoryObject fields, with
 * public setters where the interface has only getters.
 */
using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// The fields every directory entry has.
    /// </summary>
    [Serializable]
    public abstract class DirectoryObject : IDirectoryObject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string ShortName { get; set; }
        public int ImageId { get; set; }
    }
}

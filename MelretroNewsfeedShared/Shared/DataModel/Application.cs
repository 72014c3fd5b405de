using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An application registered with the Newsfeed platform (a monitoring server that posts to it and
    /// answers its commands).
    /// </summary>
    [Serializable]
    public class Application : DirectoryObject
    {
        /// <summary>The kind of application, e.g. "SQLdm".</summary>
        public string ApplicationType { get; set; }
        public Uri EndPoint { get; set; }
    }
}

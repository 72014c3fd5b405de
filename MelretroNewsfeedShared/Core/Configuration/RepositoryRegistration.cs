using System;

namespace Melretro.Newsfeed.Core.Configuration
{
    /// <summary>
    /// A Newsfeed repository ("server/database") and the platform host registered with it (null when none).
    /// </summary>
    [Serializable]
    public class RepositoryRegistration
    {
        public string Repository { get; set; }
        public string RepositoryVersion { get; set; }
        public string RegisteredService { get; set; }
    }
}

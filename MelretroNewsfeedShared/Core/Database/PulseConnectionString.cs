using System;

namespace Melretro.Newsfeed.Core.Database
{
    /// <summary>
    /// Connection to the Newsfeed repository database. A blank DataSource means no repository is configured.
    /// </summary>
    [Serializable]
    public class PulseConnectionString
    {
        public string DataSource { get; set; }
        public string InitialCatalog { get; set; }
        public bool IntegratedSecurity { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
    }
}

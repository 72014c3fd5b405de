using System;
using System.Collections.Generic;
using Melretro.Newsfeed.Core.Database;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Core.Configuration
{
    /// <summary>
    /// What the Newsfeed platform service keeps of its configuration between runs: the repository
    /// it uses and what is registered there.
    /// </summary>
    [Serializable]
    public class PlatformConfiguration
    {
        public PulseConnectionString ConnectionString { get; set; }
        /// <summary>Repositories this service has seen: "server/database" and the platform host registered with it.</summary>
        public List<RepositoryRegistration> Registrations { get; set; } = new List<RepositoryRegistration>();
        /// <summary>Authentication provider endpoint, as an absolute URI string.</summary>
        public string AuthenticationProvider { get; set; }
        public AdminInfo AdminInfo { get; set; }
        public SmtpConfiguration Smtp { get; set; }
        public GroomingInfo Grooming { get; set; }
    }
}

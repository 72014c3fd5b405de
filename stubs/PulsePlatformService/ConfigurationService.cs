// Stand-in for the configuration side of the Newsfeed platform service (IPulseConfigurationService),
// which the Platform Manager reaches over remoting. It keeps what it is given in
// <StateDirectory>/configuration.xml, so a restart keeps it. The repository it is pointed at is kept
// there too: saving a connection registers this host with that "server/database". Testing an
// authentication provider really connects to its host and port; testing an SMTP configuration really
// sends the message through the given server. Applications and users are those of NewsfeedState.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Xml.Serialization;
using Melretro.Newsfeed.Core.Configuration;
using Melretro.Newsfeed.Core.Database;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.Core.Interface;
using Melretro.Newsfeed.Shared.DataModel;

namespace PulsePlatformService
{
    public class ConfigurationService : MarshalByRefObject, IPulseConfigurationService
    {
        /// <summary>Schema version of the repositories this service creates.</summary>
        const string RepositoryVersion = "1.0.0";
        /// <summary>The name this platform service registers with its repository.</summary>
        static readonly string ServiceName = Environment.MachineName;
        static readonly object sync = new object();
        static string StateFile => Path.Combine(Program.StateDirectory, "configuration.xml");

        public override object InitializeLifetimeService() => null;

        /// <summary>Runs an action on the stored configuration under the lock, saving it afterwards when asked.</summary>
        static T Use<T>(Func<PlatformConfiguration, T> action, bool save)
        {
            lock (sync)
            {
                var serializer = new XmlSerializer(typeof(PlatformConfiguration));
                PlatformConfiguration config;
                if (File.Exists(StateFile))
                    using (var stream = File.OpenRead(StateFile))
                        config = (PlatformConfiguration)serializer.Deserialize(stream);
                else
                    config = new PlatformConfiguration();
                T result = action(config);
                if (save)
                {
                    Directory.CreateDirectory(Program.StateDirectory);
                    using (var stream = File.Create(StateFile))
                        serializer.Serialize(stream, config);
                }
                return result;
            }
        }

        static void Update(Action<PlatformConfiguration> action) => Use(c => { action(c); return 0; }, true);

        static string RepositoryName(PulseConnectionString connection)
        {
            if (connection == null || String.IsNullOrWhiteSpace(connection.DataSource))
                throw new ArgumentException("The repository connection names no server.");
            if (String.IsNullOrWhiteSpace(connection.InitialCatalog))
                throw new ArgumentException("The repository connection names no database.");
            return connection.DataSource.Trim().ToLowerInvariant() + "/" + connection.InitialCatalog.Trim();
        }

        /// <summary>The repository's registration, made (as a new, empty repository) when it has none.</summary>
        static RepositoryRegistration Registration(PlatformConfiguration config, string name)
        {
            var repository = config.Registrations.FirstOrDefault(r => r.Repository == name);
            if (repository == null)
                config.Registrations.Add(repository = new RepositoryRegistration { Repository = name, RepositoryVersion = RepositoryVersion });
            return repository;
        }

        static RepositoryRegistration CurrentRepository(PlatformConfiguration config)
        {
            if (config.ConnectionString == null || String.IsNullOrEmpty(config.ConnectionString.DataSource))
                return null;
            string name = RepositoryName(config.ConnectionString);
            return config.Registrations.FirstOrDefault(r => r.Repository == name);
        }

        #region Repository

        public IDictionary<string, bool> GetDatabases(PulseConnectionString connectionInfo)
        {
            string server = connectionInfo.DataSource.Trim().ToLowerInvariant() + "/";
            return Use(c => (IDictionary<string, bool>)c.Registrations.Where(r => r.Repository.StartsWith(server))
                .ToDictionary(r => r.Repository.Substring(server.Length), r => r.RepositoryVersion != null), false);
        }

        public string GetDatabaseVersion(PulseConnectionString connectionInfo)
        {
            // The server must at least resolve; an unknown database becomes a new, empty repository.
            string name = RepositoryName(connectionInfo);
            Dns.GetHostAddresses(connectionInfo.DataSource.Trim());
            return Use(c => Registration(c, name).RepositoryVersion, true);
        }

        public PulseConnectionString GetConnectionString() => Use(c => c.ConnectionString, false);

        public void SetConnectionString(PulseConnectionString connectionInfo)
        {
            Update(c =>
            {
                c.ConnectionString = connectionInfo;
                if (connectionInfo == null || String.IsNullOrEmpty(connectionInfo.DataSource))
                    return;
                Registration(c, RepositoryName(connectionInfo)).RegisteredService = ServiceName;
            });
        }

        public bool IsPulseServiceRegistered() => Use(c => CurrentRepository(c)?.RegisteredService == ServiceName, false);

        public string GetRegisteredPulseService() => Use(c => CurrentRepository(c)?.RegisteredService, false);

        public void RemovePulseServiceRegistration()
        {
            Update(c =>
            {
                var repository = CurrentRepository(c);
                if (repository != null)
                    repository.RegisteredService = null;
            });
        }

        public GroomingInfo GetGroomingInfo() => Use(c => c.Grooming, false);

        public void SetGroomingInfo(GroomingInfo groomingInfo) => Update(c => c.Grooming = groomingInfo);

        #endregion

        #region Applications and users

        // Applications and users live in the platform's repository (NewsfeedState), which the
        // remoting service shares.

        public List<ApplicationStatus> GetApplicationStatus(int? id) =>
            NewsfeedState.Use(s => s.LiveApplications.Where(a => id == null || a.Id == id)
                .Select(a => new ApplicationStatus { Id = a.Id, Name = a.Name, Enabled = !a.Disabled }).ToList(), false);

        public List<UserStatus> GetUserStatus(int? id) =>
            NewsfeedState.Use(s => s.Users.Where(u => id == null || u.Id == id)
                .Select(u => new UserStatus { Id = u.Id, Name = u.Alias, Email = u.Name, Enabled = !u.Disabled }).ToList(), false);

        /// <summary>Applications and users share one id space as directory objects.</summary>
        static void SetEnabled(int id, bool enabled)
        {
            NewsfeedState.Update(s =>
            {
                bool found = false;
                foreach (var application in s.Applications.Where(a => a.Id == id)) { application.Disabled = !enabled; found = true; }
                foreach (var user in s.Users.Where(u => u.Id == id)) { user.Disabled = !enabled; found = true; }
                if (!found)
                    throw new ArgumentException("No application or user has the id " + id + ".");
            });
        }

        public void EnableDirectoryObject(int id) => SetEnabled(id, true);

        public void DisableDirectoryObject(int id) => SetEnabled(id, false);

        public void DeleteDirectoryObject(int id)
        {
            NewsfeedState.Update(s =>
            {
                var application = s.Applications.FirstOrDefault(a => a.Id == id);
                if (application == null && !s.Users.Any(u => u.Id == id))
                    throw new ArgumentException("No application or user has the id " + id + ".");
                // What refers to the object goes with it (an application's servers too), as the
                // repository's foreign keys require; a deleted application stays deleted.
                var ids = new HashSet<int> { id };
                if (application != null)
                {
                    s.DeletedApplications.Add(application.Name);
                    ids.UnionWith(s.Assets.Where(a => a.ApplicationId == id).Select(a => a.Id));
                }
                s.Applications.RemoveAll(a => a.Id == id);
                s.Users.RemoveAll(u => u.Id == id);
                s.Assets.RemoveAll(a => ids.Contains(a.Id));
                var posts = new HashSet<int>(s.Stories.Where(st => ids.Contains(st.FromId) || ids.Contains(st.ToId)).Select(st => st.PostId));
                s.Stories.RemoveAll(st => posts.Contains(st.PostId));
                s.Entries.RemoveAll(e => posts.Contains(e.PostId) || ids.Contains(e.FromId));
                foreach (var links in new[] { s.Favorites, s.Followings, s.Bookmarks, s.StoryFollows })
                    links.RemoveAll(l => ids.Contains(l.UserId) || ids.Contains(l.ObjectId) || posts.Contains(l.ObjectId));
                s.Notifications.RemoveAll(n => n.UserId == id);
                s.NotificationSettings.RemoveAll(n => n.UserId == id);
            });
        }

        #endregion

        #region Administrator and authentication provider

        /// <summary>The administrator saved here, or until one is, the sample data's.</summary>
        public AdminInfo GetPulseAdminInfo() => Use(c => c.AdminInfo, false) ?? NewsfeedState.Data.Administrator;

        public void SetPulseAdminInfo(AdminInfo info) => Update(c => c.AdminInfo = info);

        public Uri GetAuthenticationProvider() =>
            Use(c => c.AuthenticationProvider == null ? null : new Uri(c.AuthenticationProvider), false);

        public void SetAuthenticationProvider(Uri endpoint) => Update(c => c.AuthenticationProvider = endpoint?.AbsoluteUri);

        public int? TestAuthenticationProvider(Uri endpoint)
        {
            // A refused or unresolvable host surfaces as the connection's own SocketException.
            using (var client = new TcpClient())
            {
                var connecting = client.BeginConnect(endpoint.Host, endpoint.Port, null, null);
                if (!connecting.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(15)))
                    throw new SocketException((int)SocketError.TimedOut);
                client.EndConnect(connecting);
                return (int)SocketError.Success;
            }
        }

        public string GetAuthenticationProviderConfig(Uri endpoint)
        {
            // The provider saved here is bound to this host; any other endpoint is bound to none.
            return Use(c => c.AuthenticationProvider != null && new Uri(c.AuthenticationProvider) == endpoint ? ServiceName : null, false);
        }

        #endregion

        #region Notification server

        /// <summary>Until one is saved, a repository holds the default notification settings, naming no server.</summary>
        public SmtpConfiguration GetSmtpConfiguration() =>
            Use(c => c.Smtp ?? new SmtpConfiguration { SmtpServerPort = 25, LoginTimeout = 90, RetryAttempts = 3 }, false);

        public void SetSmtpConfiguration(SmtpConfiguration config) => Update(c => c.Smtp = config);

        public void TestSmtpConfiguration(SmtpConfiguration config, string to, string subject, string body)
        {
            using (var client = new SmtpClient(config.SmtpServer, config.SmtpServerPort))
            using (var message = new MailMessage(new MailAddress(config.SenderAddress, config.SenderName), new MailAddress(to)))
            {
                client.Timeout = config.LoginTimeout * 1000;
                if (config.RequiresAuthentication)
                    client.Credentials = new NetworkCredential(config.UserName, config.Password);
                message.Subject = subject;
                message.Body = body;
                client.Send(message);
            }
        }

        #endregion
    }
}

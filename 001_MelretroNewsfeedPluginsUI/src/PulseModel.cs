using System;
using System.Collections.Generic;
using System.Linq;
using Melretro.Newsfeed.Core.Interface;
using Melretro.Newsfeed.Core.Remoting;
using Melretro.Newsfeed.Plugins.Objects.Directory;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.Newsfeed.Shared.Interface;
using TracerX;

namespace Melretro.Newsfeed.Plugins
{
    /// <summary>
    /// The plug-in's data: who is logged in, and the calls the views make to the Newsfeed platform
    /// service, which is reached over .NET Remoting (Broker) at the endpoint the host gives. Every call
    /// gets a new proxy, so it reaches the service at the current endpoint; a service that cannot be
    /// reached throws a BrokerException.
    /// </summary>
    internal class PulseModel
    {
        private static readonly PulseModel _default = new PulseModel();
        private static readonly Logger Log = Logger.GetLogger("PulseModel");

        private readonly PulseDirectory _directory;
        private string _pulsePlatformEndpoint;
        private string _applicationName;

        private PulseModel()
        {
            _directory = new PulseDirectory(this);
        }

        public static PulseModel Default
        {
            get { return _default; }
        }

        /// <summary>The logged-in user, or null.</summary>
        public User CurrentUser { get; set; }

        public PulseDirectory Directory
        {
            get { return _directory; }
        }

        /// <summary>
        /// Points the model at the platform service and names the application (as registered with the
        /// platform) that hosts the views; nobody is logged in afterwards.
        /// </summary>
        public void Initialize(string pulsePlatformEndpoint, string applicationName)
        {
            _pulsePlatformEndpoint = pulsePlatformEndpoint;
            _applicationName = applicationName;
            CurrentUser = null;
        }

        internal IPulseRemotingService GetPulseService()
        {
            return Broker.GetServiceReference<IPulseRemotingService>(_pulsePlatformEndpoint);
        }

        /// <summary>
        /// True when the platform service answers at the endpoint; otherwise false, with the reason.
        /// </summary>
        public bool TestPulsePlatformConnection(out string reason)
        {
            try
            {
                GetPulseService().GetServicePublicKey();
                reason = null;
                return true;
            }
            catch (Exception e)
            {
                Log.Error("The Newsfeed platform service could not be reached.", e);
                reason = e.Message;
                return false;
            }
        }

        /// <summary>The Newsfeed user with the e-mail address, or null.</summary>
        public User GetPulseUser(string emailAddress)
        {
            return GetPulseService().GetUser<User>(emailAddress);
        }

        /// <summary>
        /// The Newsfeed user with the e-mail address when its account is linked to the hosting
        /// application: the platform lets the user reach at least one of the application's assets.
        /// Otherwise null.
        /// </summary>
        public User GetApplicationUser(string emailAddress)
        {
            var service = GetPulseService();
            var user = service.GetUser<User>(emailAddress);
            if (user == null)
            {
                return null;
            }

            bool more;
            var application = service.GetDirectory<DefaultDirectoryObjectFactory>(user.Id, DirectoryType.Applications, null, null, null, out more)
                .FirstOrDefault(a => String.Equals(a.Name, _applicationName, StringComparison.OrdinalIgnoreCase));
            if (application == null)
            {
                return null;
            }

            return service.GetApplicationAssets(user.Id, application.Id).Any(a => a.Rights != Permission.Disabled) ? user : null;
        }

        public NotificationConfig GetUserNotificationSettings(int userId)
        {
            return GetPulseService().GetUserNotificationSettings(userId);
        }

        public void UpdateUserNotificationSettings(int userId, NotificationConfig notificationConfig)
        {
            GetPulseService().UpdateUserNotificationSettings(userId, notificationConfig);
        }

        /// <summary>The applications registered with the platform, as the current user sees them.</summary>
        public List<IDirectoryObject> GetApplications()
        {
            bool more;
            return GetPulseService().GetDirectory<DefaultDirectoryObjectFactory>(CurrentUser == null ? (int?)null : CurrentUser.Id, DirectoryType.Applications, null, null, null, out more);
        }

        /// <summary>Whether the platform has a mail server to send notification e-mails through.</summary>
        public bool IsSmtpConfigured()
        {
            return GetPulseService().IsSmtpConfigured();
        }
    }
}

using System;
using System.Collections.Generic;
using Melretro.Newsfeed.Core.Database;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Core.Interface
{
    /// <summary>
    /// Configuration calls of the Newsfeed platform service, reached over .NET Remoting by the
    /// Platform Manager at &lt;endpoint&gt;/Melretro.Newsfeed.Core.Interface.IPulseConfigurationService.
    /// </summary>
    public interface IPulseConfigurationService
    {
        /// <summary>Databases on the connection's server, each with whether it is a Newsfeed repository.</summary>
        IDictionary<string, bool> GetDatabases(PulseConnectionString connectionInfo);
        /// <summary>Version of the repository the connection names; throws when it cannot be reached.</summary>
        string GetDatabaseVersion(PulseConnectionString connectionInfo);
        PulseConnectionString GetConnectionString();
        /// <summary>Stores the repository connection and registers this platform with that repository.</summary>
        void SetConnectionString(PulseConnectionString connectionInfo);

        GroomingInfo GetGroomingInfo();
        void SetGroomingInfo(GroomingInfo groomingInfo);

        /// <summary>The applications, or only the one with the given id.</summary>
        List<ApplicationStatus> GetApplicationStatus(int? id);
        /// <summary>The users, or only the one with the given id.</summary>
        List<UserStatus> GetUserStatus(int? id);
        void EnableDirectoryObject(int id);
        void DisableDirectoryObject(int id);
        void DeleteDirectoryObject(int id);

        AdminInfo GetPulseAdminInfo();
        void SetPulseAdminInfo(AdminInfo info);

        Uri GetAuthenticationProvider();
        void SetAuthenticationProvider(Uri endpoint);
        /// <summary>Contacts the provider at the endpoint; throws the connection's error when it cannot.</summary>
        int? TestAuthenticationProvider(Uri endpoint);
        /// <summary>The Newsfeed host the provider at the endpoint is bound to, or null when none other.</summary>
        string GetAuthenticationProviderConfig(Uri endpoint);

        bool IsPulseServiceRegistered();
        string GetRegisteredPulseService();
        void RemovePulseServiceRegistration();

        SmtpConfiguration GetSmtpConfiguration();
        void SetSmtpConfiguration(SmtpConfiguration config);
        /// <summary>Sends one message through the given SMTP server.</summary>
        void TestSmtpConfiguration(SmtpConfiguration config, string to, string subject, string body);
    }
}

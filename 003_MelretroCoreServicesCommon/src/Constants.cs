namespace Melretro.CoreServices.Common
{
    /// <summary>
    /// Settings of the running core services (loaded from the service's configuration at start) and the
    /// fixed names they use.
    /// </summary>
    public static class Constants
    {
        public const string CWF_PRODUCT_NAME = "MelretroCWF";
        public const string CWF_INSTANCE_NAME = "Default";
        public const string CWF_ADMIN_ROLE = "admin";

        /// <summary>User types: a group account, and the network monitoring user and group accounts.</summary>
        public const string GroupUserType = "G";
        public const string NetworkMonitoringUserType = "N";
        public const string NetworkMonitoringGroup = "NG";

        /// <summary>Minutes a network monitoring account's token stays valid (one year).</summary>
        public const int NetworkMonitoringUserExpiryDuration = 525600;

        public static string RepositoryHost { get; set; }
        public static string RepositoryDatabase { get; set; }
        public static int ServicePort { get; set; }
        public static string ServiceAdminAccount { get; set; }
        public static string ServiceAdminPassword { get; set; }
        public static string SmtpServerName { get; set; }
        public static int SmtpServerPort { get; set; }
        public static bool UseSSL { get; set; }
        public static string EmailUserName { get; set; }
        public static string EmailPassword { get; set; }
        public static int GroomingPeriod { get; set; }
        public static string InitialUsers { get; set; }
        public static int WebApplicationRestartPort { get; set; }

        /// <summary>Id of the core services' own product registration.</summary>
        public static int CoreServicesApplicationID { get; set; }

        /// <summary>The host name the REST services listen on.</summary>
        private const string ServiceHost = "127.0.0.1";

        public static string BaseUrl
        {
            get { return string.Format("http://{0}:{1}", ServiceHost, ServicePort); }
        }

        public static string DashboardUrl
        {
            get { return BaseUrl + "/Dashboard"; }
        }

        /// <summary>Products' REST services are hosted under this address, at their RestURL.</summary>
        public static string ProductBaseUrl
        {
            get { return BaseUrl + "/"; }
        }
    }
}

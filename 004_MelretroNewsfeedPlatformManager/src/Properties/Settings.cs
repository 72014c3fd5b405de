using System.Configuration;

namespace Melretro.Newsfeed.PlatformManager.Properties
{
    /// <summary>
    /// The Platform Manager's settings, read from its app.config.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return DefaultInstance; } }

        /// <summary>
        /// Remoting endpoint of the Newsfeed platform service (tcp://host:port).
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("tcp://127.0.0.1:5167")]
        public string PulsePlatformEndpoint
        {
            get { return (string)this["PulsePlatformEndpoint"]; }
        }
    }
}

namespace Melretro.Newsfeed.Plugins
{
    /// <summary>
    /// The views the controller can show in its host.
    /// </summary>
    public enum PulseViewType
    {
        /// <summary>Welcome page: log in with the last account, or learn how to set up the Newsfeed.</summary>
        ActionRequired,
        /// <summary>The platform service could not be reached.</summary>
        PulseUnavailable,
        MyAccountSettings,
        MyNotificationSettings
    }
}

/*
 * Eleven service states valued 0 to 10 by position, with Running as the default. Only
 * NotInstalled, UnableToConnect and UnableToMonitor carry Description text; the pending states
 * have none.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.ComponentModel;

    public enum ServiceState
    {
        Running,
        Paused,
        Stopped,
        [Description("Not Installed")] NotInstalled,
        [Description("Unable To Connect")] UnableToConnect,
        StartPending,
        StopPending,
        ContinuePending,
        PausePending,
        [Description("Unable To Monitor")] UnableToMonitor,
        Unknown
    }
}

/*
 * Start and Stop job commands, numbered 0 and 1 by declaration order.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;

    public enum AgentJobCommand
    {
        Start,
        Stop
    }
}

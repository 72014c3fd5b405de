/*
 * Two commands, Start and Stop, valued 0 and 1 by declaration order.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    public enum AgentCommand
    {
        Start,
        Stop
    }
}

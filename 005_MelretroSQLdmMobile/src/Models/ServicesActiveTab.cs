/*
 * Services page tab: Alerts is 0 and the default, Agent is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum ServicesActiveTab
    {
        Alerts,
        Agent
    }
}

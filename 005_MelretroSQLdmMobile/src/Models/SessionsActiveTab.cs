/*
 * Sessions page tab: Dashboard is 0 and the default, Details is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum SessionsActiveTab
    {
        Dashboard,
        Details
    }
}

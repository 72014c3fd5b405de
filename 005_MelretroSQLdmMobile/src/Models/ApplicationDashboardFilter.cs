/*
 * Dashboard sort choice: Status is 0 and the default, Alphabetically is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum ApplicationDashboardFilter
    {
        Status,
        Alphabetically
    }
}

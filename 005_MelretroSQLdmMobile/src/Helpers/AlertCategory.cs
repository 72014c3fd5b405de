/*
 * Eleven alert categories numbered from 0 in declaration order, with All first at 0.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    public enum AlertCategory
    {
        All,
        Sessions,
        Queries,
        Resources,
        Databases,
        Services,
        Logs,
        Operational,
        General,
        Custom,
        Virtualization
    }
}

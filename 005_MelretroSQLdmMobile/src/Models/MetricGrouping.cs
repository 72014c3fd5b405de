/*
 * Seven metric groups valued 0 to 6 in declaration order, with Sessions as the default.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum MetricGrouping
    {
        Sessions,
        ResourcesSummary,
        ResourcesSessions,
        ResourcesCPU,
        ResourcesMemory,
        ResourcesDisk,
        ResourcesVM
    }
}

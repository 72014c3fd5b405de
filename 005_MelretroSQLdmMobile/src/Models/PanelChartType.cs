/*
 * Panel chart style: Line is 0 and the default, followed by Gauge and List.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum PanelChartType
    {
        Line,
        Gauge,
        List
    }
}

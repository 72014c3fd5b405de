/*
 * Dashboard display mode: Charts is 0 and the default, Detail is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum DashBoardView
    {
        Charts,
        Detail
    }
}

/*
 * Nine transitions between alert levels, valued 0 to 8 in declaration order and not grouped by
 * direction.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum AlertStatusChange
    {
        RaisedToWarning,
        RemainedWarning,
        RaisedToCritical,
        RemainedCritical,
        LoweredToOK,
        LoweredToWarning,
        LoweredToInfo,
        RaisedToInfo,
        RemainedInfo
    }
}

/*
 * Five asset states; Maintenance is 0, so it is the default value.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum AssetStatus
    {
        Maintenance,
        Normal,
        Information,
        Warning,
        Critical
    }
}

/*
 * Same first five names and values as AssetStatus, with General added at 5.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum SectionHeaderType
    {
        Maintenance,
        Normal,
        Information,
        Warning,
        Critical,
        General
    }
}

/*
 * Wall page tab valued 0 to 2, with Wall as the default.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum WallActiveTab
    {
        Wall,
        Info,
        Dashboard
    }
}

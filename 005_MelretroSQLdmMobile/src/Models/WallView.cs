/*
 * Wall scope: Everyone is 0 and the default, ObjectOnly is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum WallView
    {
        Everyone,
        ObjectOnly
    }
}

/*
 * Follow target kind: Servers is 0 and the default, Users is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum FollowMode
    {
        Servers,
        Users
    }
}

/*
 * Server list filter where All is 0, the default, and Following is 1.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    public enum MyServersFilter
    {
        All,
        Following
    }
}

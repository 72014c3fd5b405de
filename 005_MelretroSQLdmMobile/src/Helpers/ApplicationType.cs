/*
 * Two application kinds; NewsService is 0 and thus the default value.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    public enum ApplicationType
    {
        NewsService,
        SQLdm
    }
}

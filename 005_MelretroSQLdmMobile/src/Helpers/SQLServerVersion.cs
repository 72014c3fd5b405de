/*
 * Three server versions valued 0 to 2, so comparisons follow declaration order.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    public enum SQLServerVersion
    {
        SQL2000,
        SQL2005,
        SQL2008
    }
}

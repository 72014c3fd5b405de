/*
 * Ten session filters valued 0 to 9; None, at 0, is the default.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum SessionsFilter
    {
        None,
        Active,
        Blocking,
        Blocked,
        TopCpu,
        TopIo,
        TopMemory,
        Database,
        BlockingChain,
        TopWait
    }
}

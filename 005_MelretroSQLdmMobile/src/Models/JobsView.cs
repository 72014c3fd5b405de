/*
 * Job list filter: All is 0 and the default, followed by Failed and Running.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum JobsView
    {
        All,
        Failed,
        Running
    }
}

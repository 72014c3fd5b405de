/*
 * Seven step outcomes valued 0 to 6; Failed is 0, so an unset status reads as Failed.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    using System.ComponentModel;

    public enum JobStepRunStatus
    {
        Failed,
        Succeeded,
        Cancelled,
        Retry,
        [Description("In progress")] InProgress,
        [Description("Not yet run")] NotYetRun,
        Unknown
    }
}

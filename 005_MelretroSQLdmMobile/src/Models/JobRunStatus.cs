/*
 * Eight job run states valued 0 to 7 by position. Executing is the default, and each multi-word
 * member has a Description giving spaced text.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    using System.ComponentModel;

    public enum JobRunStatus
    {
        Executing,
        [Description("Waiting For thread")] WaitingForThread,
        [Description("Between retries")] BetweenRetries,
        [Description("Not running")] NotRunning,
        Suspended,
        [Description("Waiting for step completion")] WaitingForStepCompletion,
        [Description("Clean up")] CleanUp,
        Unknown
    }
}

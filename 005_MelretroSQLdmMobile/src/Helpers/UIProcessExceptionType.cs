/*
 * Ten failure kinds numbered 0 to 9 by position; TimeOutExecutingApplicationCommand is 0 and the
 * default, so an unset value reads as a timeout.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    public enum UIProcessExceptionType
    {
        TimeOutExecutingApplicationCommand,
        StoryHasBeenDeleted,
        UnableToKillSession,
        UnableToExecuteAgentCommand,
        UnableToStartJob,
        UnableToExecuteSQLQuery,
        UnableToSaveQueryTemplate,
        EmailAddressAlreadyInUse,
        ProfileNameAlreadyInUse,
        UnableToRefreshAlerts
    }
}

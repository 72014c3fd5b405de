/*
 * Login check outcome; Success is 0, so a default value means success.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    public enum ValidateUserResult
    {
        Success,
        TestConnectionFailed,
        NoNewsServiceAccount,
        NewsServiceAccountDisabled
    }
}

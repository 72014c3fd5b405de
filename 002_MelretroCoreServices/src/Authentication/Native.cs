using System;
using WindowsLogon;

namespace Melretro.CoreServices.Authentication
{
    /// <summary>
    /// The Windows logon calls the service makes, served here by the Windows logon stand-in (stubs/WindowsLogon).
    /// </summary>
    internal static class Native
    {
        public enum LogonType
        {
            LOGON32_LOGON_INTERACTIVE = 2,
            LOGON32_LOGON_NETWORK = 3,
            LOGON32_LOGON_BATCH = 4,
            LOGON32_LOGON_SERVICE = 5,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
            LOGON32_LOGON_NEW_CREDENTIALS = 9
        }

        public enum LogonProvider
        {
            LOGON32_PROVIDER_DEFAULT = 0,
            LOGON32_PROVIDER_WINNT35 = 1,
            LOGON32_PROVIDER_WINNT40 = 2,
            LOGON32_PROVIDER_WINNT50 = 3
        }

        public enum SecurityImpersonationLevel
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3
        }

        public static bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token)
        {
            return LogonApi.LogonUser(userName, domain, password, logonType, logonProvider, out token);
        }

        public static bool DuplicateToken(IntPtr existingToken, int impersonationLevel, out IntPtr duplicateToken)
        {
            return LogonApi.DuplicateToken(existingToken, impersonationLevel, out duplicateToken);
        }

        public static bool CloseHandle(IntPtr handle)
        {
            return LogonApi.CloseHandle(handle);
        }
    }
}

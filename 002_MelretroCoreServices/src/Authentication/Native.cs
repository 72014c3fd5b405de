/*
 * Wraps the three logon calls the service makes behind Windows-API names and signatures, passing
 * each call to LogonApi unchanged and returning its result. The enums hold the integer values that
 * callers cast and pass as logon type, provider and impersonation level.
 */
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
            /// <summary>
            /// These values match the Windows API constants of the same names.
            /// </summary>
            LOGON32_LOGON_NETWORK_CLEARTEXT = 8
        }

        public enum LogonProvider
        {
            LOGON32_PROVIDER_WINNT50 = 3
        }

        public enum SecurityImpersonationLevel
        {
            SecurityImpersonation = 2
        }

        public static bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token)
        {
            // The token is whatever LogonApi sets; failure shows only as a false result.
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

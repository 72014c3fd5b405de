// Stand-in for Windows logon (advapi32's LogonUser and DuplicateToken, kernel32's CloseHandle), a sign-in
// service this machine doesn't have. An account of this machine (domain: this machine's name, its
// Environment.UserDomainName, "." or none) logs on when the password matches its /etc/shadow entry
// (checked with crypt(3)). The token is the account's uid, which is what Mono's WindowsIdentity takes as a
// token on Linux. A failed logon leaves ERROR_LOGON_FAILURE as the last Win32 error, as advapi32 does.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WindowsLogon
{
    public static class LogonApi
    {
        [DllImport("libcrypt.so.1", EntryPoint = "crypt")]
        static extern IntPtr crypt(string key, string salt);

        [DllImport("libc", EntryPoint = "__errno_location")]
        static extern IntPtr errno_location();

        // Mono keeps errno as the last Win32 error after a call marked SetLastError.
        [DllImport("libc", EntryPoint = "getpid", SetLastError = true)]
        static extern int getpid();

        const int ERROR_LOGON_FAILURE = 1326;

        public static bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token)
        {
            if (Logon(userName, domain, password, out token))
                return true;
            Marshal.WriteInt32(errno_location(), ERROR_LOGON_FAILURE);
            getpid();
            return false;
        }

        static bool Logon(string userName, string domain, string password, out IntPtr token)
        {
            token = IntPtr.Zero;
            if (string.IsNullOrEmpty(userName) || password == null || !IsThisMachine(domain))
                return false;
            var passwd = Entry("/etc/passwd", userName);
            var shadow = Entry("/etc/shadow", userName);
            if (passwd == null || shadow == null || shadow.Length < 2)
                return false;
            string hash = shadow[1];
            if (hash.Length == 0 || hash.StartsWith("!") || hash.StartsWith("*"))
                return false;
            IntPtr result = crypt(password, hash);
            if (result == IntPtr.Zero || Marshal.PtrToStringAnsi(result) != hash)
                return false;
            token = new IntPtr(int.Parse(passwd[2]));
            return true;
        }

        public static bool DuplicateToken(IntPtr existingToken, int impersonationLevel, out IntPtr duplicateToken)
        {
            duplicateToken = existingToken;
            return true;
        }

        public static bool CloseHandle(IntPtr handle)
        {
            return true;
        }

        static bool IsThisMachine(string domain)
        {
            return string.IsNullOrEmpty(domain) || domain == "." ||
                string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(domain, Environment.UserDomainName, StringComparison.OrdinalIgnoreCase);
        }

        static string[] Entry(string file, string name)
        {
            if (!File.Exists(file))
                return null;
            try
            {
                return File.ReadAllLines(file).Select(l => l.Split(':')).FirstOrDefault(f => f[0] == name);
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}

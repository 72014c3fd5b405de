using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using PluginCommon.Authentication;

namespace Melretro.CoreServices.Authentication
{
	/// <summary>
	/// Provides the ability to impersonate a Windows user.
	/// </summary>
	/// <example>
	/// 	using(ImpersonationContext context = new ImpersonationContext(
	/// 					"testdomain", "testuserid", "password"))
	/// 	{
	/// 		// Access something as a different user
	/// 		File.OpenRead(somefile);
	/// 	}
	/// </example>
							
	public class ImpersonationContext : IDisposable
	{
		#region Constructors//**********************************************************
		
		/// <summary>
		/// Create a new impersonation context for the specified domain, userid and 
		/// password. 
		/// </summary>
		public ImpersonationContext(string domain, string userID, string password)
		{
            // An empty domain with a plain user name falls back to the process domain, then the
            // machine name. A "user@domain" name keeps the empty domain.
            if (string.IsNullOrEmpty(domain)&& !userID.Contains("@"))
            {
                domain = System.Environment.UserDomainName;
                if (string.IsNullOrEmpty(domain))
                    domain = System.Environment.MachineName;
            }

            this.domain = domain;

			this.userName = userID;
			this.password = password;
		}
			
		#endregion
		
		#region Fields//****************************************************************

        private readonly string domain;
        private readonly string userName;
        private readonly string password;

        private WindowsIdentity identity;

		#endregion

		#region Properties//************************************************************

		/// <summary>
		/// The windows identity that is being impersonated.
		/// </summary>
		public WindowsIdentity Identity
		{
			get { return identity; }
		}
			
		#endregion

		#region Methods//***************************************************************
		
		/// <summary>
		/// Attempt to log on the user.
		/// </summary>		
		public void LogonUser()
		{
			// Repeat calls release the earlier identity first.
			if (identity != null)
			{
				identity.Dispose();
				identity = null;
			}

            // A blank name or password leaves identity null, and RunAs then runs as the process
            // user.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return;

			IntPtr token = IntPtr.Zero;
			IntPtr primaryToken = IntPtr.Zero;

			try
			{
				bool result;
				
				result = Native.LogonUser(
					userName, 
					domain, 
					password, 
					(int)Native.LogonType.LOGON32_LOGON_NETWORK_CLEARTEXT, 
					(int)Native.LogonProvider.LOGON32_PROVIDER_WINNT50, 
					out token);

				if (!result)
				{
					// Read straight after the failing call, before anything else can overwrite the
					// last error.
					int error = Marshal.GetLastWin32Error();
					
					throw new System.ComponentModel.Win32Exception(error);
				}						 
			
				result = Native.DuplicateToken(token, (int)Native.SecurityImpersonationLevel.SecurityImpersonation, out primaryToken);

				if (!result)
				{
					int error = Marshal.GetLastWin32Error();
					
					throw new System.ComponentModel.Win32Exception(error);
				}

				// WindowsIdentity duplicates the handle it is given, so both raw handles can be
				// closed in finally.
				identity= new WindowsIdentity(primaryToken);
			}
			finally
			{
				if (token != IntPtr.Zero)
				{
					Native.CloseHandle(token);
				}
				if (primaryToken != IntPtr.Zero)
				{
					Native.CloseHandle(primaryToken);
				}
			}		
		}
		
		/// <summary>
		/// Runs as... whoever you are logged on as.
		/// </summary>
        public void RunAs(Run runnable)
		{
            var userIdent = identity;
            using var origIdent = WindowsIdentity.GetCurrent(false);
            if (userIdent == null) userIdent = origIdent; // to prevent a null reference exception.
            // Requirement: if the userIdent is the same as the current process user ident, then we need to
            // add half a kludge. We need to avoid the infinite nested lockups whill will otherwise happen.

            if (userIdent.User.Equals(origIdent.User)) { runnable.Invoke(); return; } 

            using (WindowsImpersonationContext wic = userIdent.Impersonate())
            {
                try
                {
                    runnable.Invoke();
                }
                catch
                {
                    wic.Undo();
                    throw;
                }
                finally
                {
                    wic.Undo();
                }
            }
		}
        public delegate void Run();

		/// <summary>
		/// Clean up the context
		/// </summary>
		public void Dispose()
		{
			// Safe to call repeatedly; identity is cleared after disposal.
			if (identity != null)
			{
				identity.Dispose();
				identity = null;
			}
		}
		
		#endregion
	}
}

/*
 * Records a crash by logging the exception object and then calling dbghelp's MiniDumpWriteDump to
 * write a full-memory dump of the current process into a file in the application's base directory,
 * logging either the path or why no dump was written; the logger may be null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using TracerX;

namespace Melretro.CoreServices.Common.Diagnostics
{
    public static class MiniDump
    {
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the Windows error code after a failed
        /// call.
        /// </summary>
        [DllImport("dbghelp.dll", SetLastError = true)]
        static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeFileHandle hFile, MiniDumpType dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// Logs a fatal crash and writes a mini-dump of the process beside the executable
        /// ("{appName}-{time}.dmp"). Where the dump writer is not available, the log entry is all there is.
        /// </summary>
        public static void FatalCrashDump(Logger log, string appName, object exceptionObject)
        {
            if (log != null)
                log.ErrorFormat("A fatal exception occurred in {0}.  Diagnostic information follows.\n{1}", appName, exceptionObject);
            // Local time to the second, so two crashes in the same second share a name and
            // FileMode.Create overwrites the first file.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                string.Format("{0}-{1:yyyyMMdd-HHmmss}.dmp", appName, DateTime.Now));
            try
            {
                using (var process = Process.GetCurrentProcess())
                using (var file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    // Null exception, user stream and callback pointers mean the dump carries no
                    // exception record; a false return becomes a Win32Exception.
                    if (!MiniDumpWriteDump(process.Handle, (uint)process.Id, file.SafeFileHandle,
                        MiniDumpType.WithFullMemory | MiniDumpType.WithHandleData, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
                if (log != null)
                    log.InfoFormat("Mini-dump written to {0}", path);
            }
            catch (Exception ex)
            {
                // A failed write can leave a partial file, which is removed; errors from that
                // delete are swallowed so the crash handler does not throw.
                try { File.Delete(path); } catch { }
                if (log != null)
                    log.ErrorFormat("No mini-dump written: {0}", ex.Message);
            }
        }
    }
}

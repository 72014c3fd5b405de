using System;
using System.Text;
using TracerX;

namespace Melretro.CoreServices.Common
{
    /// <summary>Logs exceptions (in the Common namespace: the bus service uses it without the Diagnostics namespace).</summary>
    public static class ExceptionLogger
    {
        /// <summary>
        /// Logs the message and the exception with all its inner exceptions, each with its type, message and stack.
        /// </summary>
        public static void Log(Logger log, string message, Exception ex)
        {
            if (log == null)
                return;
            var text = new StringBuilder(message ?? "");
            int depth = 0;
            for (var e = ex; e != null; e = e.InnerException, depth++)
            {
                text.AppendLine();
                text.AppendFormat("{0}{1}: {2}", depth == 0 ? "" : "Inner: ", e.GetType().FullName, e.Message);
                if (e.StackTrace != null)
                {
                    text.AppendLine();
                    text.Append(e.StackTrace);
                }
            }
            log.Error(text.ToString());
        }
    }
}

/*
 * Writes facts about the machine, signed-in user, operating system, runtime, process and entry
 * program to the "EnvironmentInfo" logger as info lines.
 */
using System;
using System.Reflection;
using TracerX;

namespace Melretro.CoreServices.Common.Diagnostics
{
    public static class EnvironmentInfoLogger
    {
        static readonly Logger LogX = Logger.GetLogger("EnvironmentInfo");

        /// <summary>
        /// Logs the machine, operating system, runtime, process and the entry assembly's version.
        /// </summary>
        public static void Log()
        {
            // GetEntryAssembly is null when the process was started from unmanaged code, so the
            // program line is written only when the assembly is known.
            var entry = Assembly.GetEntryAssembly();
            LogX.InfoFormat("Machine: {0}, user: {1}\\{2}", Environment.MachineName, Environment.UserDomainName, Environment.UserName);
            LogX.InfoFormat("OS: {0}, 64-bit OS: {1}, 64-bit process: {2}, processors: {3}",
                Environment.OSVersion, Environment.Is64BitOperatingSystem, Environment.Is64BitProcess, Environment.ProcessorCount);
            // WorkingSet is the process's physical memory in bytes at the moment of the call.
            LogX.InfoFormat("CLR: {0}, working set: {1} bytes", Environment.Version, Environment.WorkingSet);
            LogX.InfoFormat("Command line: {0}", Environment.CommandLine);
            LogX.InfoFormat("Current directory: {0}", Environment.CurrentDirectory);
            if (entry != null)
                LogX.InfoFormat("Program: {0}, version {1}", entry.Location, entry.GetName().Version);
        }
    }
}

// Stand-in for the TracerX logging library (not served by any registry): named loggers that write
// timestamped lines to one log file and, at the level asked for, to the console. Only the members
// the project calls are here.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace TracerX
{
    /// <summary>
    /// In this stub Logger.Xml.Configure reads no configuration and always returns true, so every
    /// logger keeps the levels set in code. TracerX's Configure loads logger settings from the
    /// application's config file.
    /// </summary>
    public enum TraceLevel { Off = 0, Fatal, Error, Warn, Info, Debug, Verbose }

    public class Logger
    {
        static readonly ConcurrentDictionary<string, Logger> loggers = new ConcurrentDictionary<string, Logger>();
        static readonly object fileLock = new object();

        public string Name { get; }
        public TraceLevel FileTraceLevel { get; set; } = TraceLevel.Info;
        public TraceLevel ConsoleTraceLevel { get; set; } = TraceLevel.Off;

        Logger(string name) { Name = name; }

        public static Logger GetLogger(string name) => loggers.GetOrAdd(name, n => new Logger(n));

        /// <summary>The root logger's console level applies to every logger that sets none of its own.</summary>
        static TraceLevel EffectiveConsoleLevel(Logger logger) =>
            (TraceLevel)Math.Max((int)logger.ConsoleTraceLevel, (int)GetLogger("Root").ConsoleTraceLevel);

        public static class Xml
        {
            public static bool Configure() => true;
        }

        public static class EventLogging
        {
            public static EventLog EventLog { get; set; }
            public static string FormatString { get; set; }
        }

        /// <summary>
        /// This stub writes plain text lines to a .log file. TracerX writes its own binary log
        /// format, which is read with its viewer.
        /// </summary>
        public static class FileLogging
        {
            public static string Directory { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            public static string Name { get; set; } = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
            public static string FullFilePath => Path.Combine(Directory, Name + ".log");
            public static bool IsOpen { get; private set; }

            public static bool Open()
            {
                System.IO.Directory.CreateDirectory(Directory);
                File.AppendAllText(FullFilePath, "");
                return IsOpen = true;
            }
        }

        void Write(TraceLevel level, string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level,-7} {Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString()} {Name}: {message}";
            if (level <= EffectiveConsoleLevel(this))
                Console.WriteLine(line);
            if (FileLogging.IsOpen && level <= FileTraceLevel)
                lock (fileLock)
                    File.AppendAllText(FileLogging.FullFilePath, line + Environment.NewLine);
        }

        static string Join(object[] parts) => string.Concat(parts.Select(p => p?.ToString() ?? "null"));

        public void Error(params object[] parts) => Write(TraceLevel.Error, Join(parts));
        public void Info(params object[] parts) => Write(TraceLevel.Info, Join(parts));
        public void Debug(params object[] parts) => Write(TraceLevel.Debug, Join(parts));
        public void ErrorFormat(string format, params object[] args) => Write(TraceLevel.Error, string.Format(format, args));
        public void InfoFormat(string format, params object[] args) => Write(TraceLevel.Info, string.Format(format, args));

        public IDisposable ErrorCall(string method) => new Call(this, TraceLevel.Error, method);
        public IDisposable InfoCall(string method) => new Call(this, TraceLevel.Info, method);
        public IDisposable DebugCall(string method) => new Call(this, TraceLevel.Debug, method);

        /// <summary>Logs entering a method when made and leaving it when disposed.</summary>
        sealed class Call : IDisposable
        {
            readonly Logger logger; readonly TraceLevel level; readonly string method;
            public Call(Logger logger, TraceLevel level, string method)
            {
                this.logger = logger; this.level = level; this.method = method;
                logger.Write(level, "Entering " + this.method);
            }
            public void Dispose() => logger.Write(level, "Leaving " + method);
        }
    }
}

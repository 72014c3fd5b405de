using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Linq;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Common.Diagnostics;
using Melretro.CoreServices.Properties;
using TracerX;
using System.Threading.Tasks;
using System.Threading;

namespace Melretro.CoreServices
    
{
    /// <summary>
    /// CWF Services Main program class.
    /// </summary>
    public static class Program
    {
        
        
        /// <summary>
        /// Log stays null when logging could not be opened. Main checks _logFileOpened before
        /// anything uses it.
        /// </summary>
        static readonly Logger Log = null;
        static readonly bool _logFileOpened = false;

        /// <summary>
        /// Initializes static members of the Program class.
        /// </summary>
        static Program()
        {
            // Logging is set up in the static constructor, so it is ready before Main runs.
            _logFileOpened = InitLogging();
            if (_logFileOpened)
            {
                Log = Logger.GetLogger( "Melretro.CoreServices.Program" );
            }
        }

        /// <summary>
        /// Main entry point for the CWF Service program.
        /// </summary>
        /// <param name="args"></param>
        public static void Main( string[] args )
        {
            if (!_logFileOpened)
            {
                LogInitFailed();
                return;
            }

         using( var cx = Log.InfoCall( "Main" ))
            try
            {
                bool createdNew;
                // The named mutex stops two copies of the service from running at once. Without a
                // "Global\" prefix, the name lives in the session namespace.
                using(var mutex = new System.Threading.Mutex( true, "CWF Services", out createdNew ))
                {
                    Log.Info( "grantedInitialOwnership = ", createdNew );

                    // if we failed to get initial ownership of the mutex then we didn't create it and it is already owned...wait on it
                    if (!createdNew)
                    {
                        // try waiting for another process to release it
                        if (!mutex.WaitOne( TimeSpan.FromSeconds( 30 ) ))
                        {
                            // if the mutex is not released then just stop everything...the service is already running
                            Log.Error(
                                "Another instance of the Service is already running. Only one instance may be run at a time. Aborting service startup." );
                            // The mutex was never owned on this path, so it is only disposed, not
                            // released.
                            return;
                        }
                    }
                    // The mutex is ours from here: released however Main ends, so that a waiting instance gets it
                    try
                    {
           
                    // The handlers are attached before any service work, so failures during
                    // startup are logged too.
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                    TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;


                    // Environment details are logged on a background task so startup is not
                    // delayed.
                    Task.Factory.StartNew( () =>
                    {
                        EnvironmentInfoLogger.Log();
                    } );

                    // Settings load before the argument loop, so command-line overrides win over
                    // the config file. On failure Main returns and the finally block still
                    // releases the mutex.
                    if (!LoadProperties())
                        return;

                    Log.Info( "Init CoreServices()" );

                    ServiceBase[] servicesToRun = {new CoreServices()};

                    bool runFromConsole = false;
                    if (args != null)
                    {
                        Log.InfoFormat( "Processing {0} command line arguments", args.Count() );
                        foreach (var arg in args)
                        {
                            // Each argument is split at every colon. "HOST:a:b" gives three parts,
                            // and only "a" is used.
                            var option = arg.Split( new char[] {':'} );

                            // Checks for command line options used for debugging only.

                           
                                // Look for the console argument.  
                                switch (option[ 0 ].ToUpper())
                                {
                                // This command line option is used to start the service from the command line for
                                // debugging.  It sets the trace output to write to console - but only if the environment
                                // is interactive.
                                case "CONSOLE":
                                case "-CONSOLE":
                                    // Under the service control manager UserInteractive is false,
                                    // so CONSOLE has no effect there.
                                    runFromConsole = Environment.UserInteractive;
                                    break;

                                case "HOST":
                                case "-HOST":
                                case "REPOSITORYHOST":
                                case "-REPOSITORYHOST":
                                    // An option without a value after the colon, such as "HOST",
                                    // is ignored.
                                    if (option.Count() > 1)
                                    {
                                        // Override the repository host from the config file.
                                        Constants.RepositoryHost = option[ 1 ];
                                        Log.InfoFormat( "CLI override of RepositoryHost option: {0}", option[ 1 ] );
                                    }
                                    break;

                            // This command line option is used to specify the database to be used for testing and debugging.
                                case "DATABASE":
                                case "-DATABASE":
                                case "REPOSITORYDATABASE":
                                case "-REPOSITORYDATABASE":
                                    if (option.Count() > 1)
                                    {
                                        // Override the database name from the config file.
                                    Constants.RepositoryDatabase = option[1];
                                    Log.InfoFormat("CLI override of RepositoryDatabase option: {0}", option[1]);
                                    }
                                    break;
                                }
                        }
                    }

                    if (runFromConsole)
                    {
                        // Verbose console tracing is turned on only in console mode.
                        Logger.GetLogger("Root").ConsoleTraceLevel = TracerX.TraceLevel.Verbose;
                        // Start the web server in console mode.

                        ((CoreServices) servicesToRun[ 0 ]).RunFromConsole();

                    }
                    else
                    {
                        Log.Info( "ServiceBase.Run(servicesToRun) request..." );
                        // This call blocks until the service stops.
                        ServiceBase.Run( servicesToRun );
                        Log.Info( "ServiceBase.Run(servicesToRun) exit." );
                    }
                    }
                    finally
                    {
                        // Ownership came from createdNew or from the successful wait, so this
                        // thread may release the mutex.
                        mutex.ReleaseMutex();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any startup exception is logged and Main then returns normally.
                ExceptionLogger.Log( Log, "Failed to start service!", ex );
            }
        }

        /// <summary>
        /// Logs unhandled AppDomain exceptions and writes a mini-dump file for fatal exceptions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void CurrentDomain_UnhandledException( object sender, UnhandledExceptionEventArgs e )
        {
            using( Log.InfoCall( "CurrentDomain_UnhandledException" ))
                {
                    var ex = e.ExceptionObject as Exception;
                    if (ex != null)
                    {
                        ExceptionLogger.Log( Log, "UnhandledException:", ex );
                    }

                    // A terminating exception gets a crash dump. A non-terminating one is only
                    // logged.
                    if (e.IsTerminating)
                    {
                        MiniDump.FatalCrashDump( Log, "CWF Services", e.ExceptionObject );
                    }
                    else
                    {
                        Log.ErrorFormat(
                            "An unhandled exception occured in {0}.  Diagnostic information follows.\n{1}",
                            "CWF Services", e.ExceptionObject );
                    }
                }
        }

        /// <summary>
        /// Logs unobserved task (future) exceptions and writes a mini-dump for unobserved exceptions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void TaskScheduler_UnobservedTaskException( object sender, UnobservedTaskExceptionEventArgs e )
        {
            using (Log.ErrorCall("TaskScheduler_UnobservedTaskException"))
                {
                    Exception ex = e.Exception;
                    if (ex != null)
                    {
                        ExceptionLogger.Log( Log, "UnobservedTaskException:", ex );
                    }

                    // Unless some handler called SetObserved, the exception is still unobserved
                    // here, so a dump is written.
                    if (!e.Observed)
                    {
                    MiniDump.FatalCrashDump(Log, "CWF Services", e.Exception);
                    }
                    else
                    {
                        Log.ErrorFormat(
                            "A task exception occured in {0}.  Diagnostic information follows.\n{1}",
                        "CWF Services", e.Exception );
                    }
                }
        }

        /// <summary>
        /// Write to the event log that we can't write to the log.
        /// </summary>
        static void LogInitFailed()
        {
            // Log an event to the windows event log.
            string source = "CWF Services";
            string log = "Application";

            // Creating an event source requires administrative rights. This path runs only when
            // the log file could not be opened.
            if (!EventLog.SourceExists( source ))
            {
                EventLog.CreateEventSource( source, log );
            }

            EventLog.WriteEntry( source, "Failed to open application log file!", EventLogEntryType.Error );
        }

        /// <summary>
        /// Initialize the logging system.
        /// </summary>
        /// <returns>True if we successfully created and opened the log file.</returns>
        static bool InitLogging()
        {
            try
            {
                // A thread name can be set only once. A second set throws, which is caught below
                // as a logging failure.
                Thread.CurrentThread.Name = "Main";

                Logger.Xml.Configure();

                // The event source matches the one used by LogInitFailed.
                var eventLog = new EventLog( "Application", ".", "CWF Services" );
                Logger.EventLogging.EventLog = eventLog;
                Logger.EventLogging.FormatString = "{msg}";

                
                // The result decides whether Main runs at all.
                return Logger.FileLogging.Open();
            }
            catch
            {
                // Sigh.  No logging. :-(
                return false;
            }
        }

        /// <summary>
        /// Load property settings.
        /// </summary>
        static bool LoadProperties()
        {
        using( Log.InfoCall( "LoadProperties" ))
            try
            {
                // Reload re-reads the config, so the values copied below reflect the file on disk.
                Settings.Default.Reload();

                Constants.RepositoryDatabase = Settings.Default.RepositoryDatabase;

                Constants.RepositoryHost = Settings.Default.RepositoryHost;

                Constants.ServicePort = Settings.Default.ServicePort;

                Constants.ServiceAdminPassword = Settings.Default.ServiceAdminPassword;

                Constants.ServiceAdminAccount = Settings.Default.ServiceAdminAccount;

                Constants.SmtpServerName = Settings.Default.SmtpServerName;

                Constants.SmtpServerPort = Settings.Default.SmtpServerPort;

                Constants.UseSSL = Settings.Default.UseSSL;

                Constants.EmailUserName = Settings.Default.EmailUserName;

                Constants.EmailPassword = Settings.Default.EmailPassword;

                Constants.GroomingPeriod= Settings.Default.GroomingPeriod;

                Constants.InitialUsers= Settings.Default.InitialUsers;

                Constants.WebApplicationRestartPort = Settings.Default.WebApplicationRestartPort;

                // Log all scoped settings.
                ObjectLogger.Dump( Log, Settings.Default, 1, ObjectLogger.SelectApplicationAndUserScopedProperties, new string[] { "ServiceAdminPassword", "EmailPassword" } );

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log( Log, "An error occurred reading the Service settings.", ex );
                return false;
            }
            return true;
        }
    }
}

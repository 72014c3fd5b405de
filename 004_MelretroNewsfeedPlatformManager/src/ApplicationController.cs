using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows.Forms;
using Melretro.Newsfeed.Core;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.Core.Database;
using Melretro.Newsfeed.Core.Interface;
using Melretro.Newsfeed.PlatformManager.Properties;
using Melretro.Newsfeed.Shared.DataModel;
using TracerX;

namespace Melretro.Newsfeed.PlatformManager
{
   /// <summary>
   /// Controller for the Newsfeed Platform Manager.
   /// </summary>
   internal sealed class ApplicationController
   {
      /// <summary>
      /// Logger object.
      /// </summary>
      private static readonly Logger Log = Logger.GetLogger("ApplicationController"); 
      /// <summary>
      /// Gets the singleton controller instance.
      /// </summary>
      public static ApplicationController Default { get { return DefaultInstance; } }
      /// <summary>
      /// Singleton controller instance.
      /// </summary>
      private static readonly ApplicationController DefaultInstance = new ApplicationController();

      /// <summary>
      /// Gets the current main window.
      /// </summary>
      public MainForm MainForm { get { return _mainForm; } }

      /// <summary>
      /// Main window instance.
      /// </summary>
      private MainForm _mainForm;

      /// <summary>
      /// Worker thread to update the product repository status.
      /// </summary>
      private BackgroundWorker _updateRepositoryStatusWorker;

      /// <summary>
      /// Worker thread to the authentication provider status.
      /// </summary>
      private BackgroundWorker _updateAuthenticationProviderStatusWorker;

      /// <summary>
      /// Worker thread to update the administrator info status.
      /// </summary>
      private BackgroundWorker _updateAdministratorInfoStatusWorker;

      /// <summary>
      /// Worker thread to update the notification configuration status.
      /// </summary>
      private BackgroundWorker _updateNotificationProviderStatusWorker;

      BackgroundWorker _updatePulseCountsStatusWorker;

      /// <summary>
      /// Initializes the controller.
      /// </summary>
      /// <param name="mainForm">Application main form.</param>
      public void Initialize(MainForm mainForm)
      {
         // The repository connection is read from the platform service and placed in the model
         // before the first status check; a missing or blank DataSource stores null.
         ApplicationModel.Default.SetPulseRepository(GetPulseRepositoryConnection());
         // The status workers start before _mainForm is assigned, but their results go only to
         // ApplicationModel, so completion handlers do not depend on the form.
         UpdateComponentStatus();
         _mainForm = mainForm;
      }

      /// <summary>
      /// Performs component status updates.
      /// </summary>
      public void UpdateComponentStatus()
      {
         UpdateRepositoryStatus();
      }


      /// <summary>
      /// Updates the repository status.
      /// </summary>
      private void UpdateRepositoryStatus()
      {
         InitializeUpdateRepositoryStatusWorker();
         _updateRepositoryStatusWorker.RunWorkerAsync();
      }


      /// <summary>
      /// Initializes the repository status update thread.
      /// </summary>
      private void InitializeUpdateRepositoryStatusWorker()
      {
         // CancelAsync only raises a flag, so the old worker keeps running until its remote call
         // returns; a fresh worker is created because a BackgroundWorker that is still busy cannot
         // be started again.
         if (_updateRepositoryStatusWorker != null)
            _updateRepositoryStatusWorker.CancelAsync();

         _updateRepositoryStatusWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
         _updateRepositoryStatusWorker.DoWork += _updateRepositoryStatusWorker_DoWork;
         _updateRepositoryStatusWorker.RunWorkerCompleted += _updateRepositoryStatusWorker_RunWorkerCompleted;
      }


      /// <summary>
      /// Performs the repository status update operation.
      /// </summary>
      private void _updateRepositoryStatusWorker_DoWork(object sender, DoWorkEventArgs e)
      {
         try
         {
            e.Result = TestPulseRepositoryConnection(null);
         }
         finally
         {
            // Set in finally so that a run superseded during its call reports Cancelled. A run that
            // throws reports its error with Cancelled false, so the completion handler also drops
            // any run that is no longer the current worker.
            e.Cancel = ((BackgroundWorker)sender).CancellationPending;
         }
      }


      /// <summary>
      /// Handles the repository status worker completed event.
      /// </summary>
      private void _updateRepositoryStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         // A worker that was replaced by a newer run is dropped, whether it reports Cancelled or
         // an error, so only the most recent run updates the model; an older run finishing late
         // never overwrites a newer status.
         if (e.Cancelled || sender != _updateRepositoryStatusWorker)
            return;

         if (e.Error == null)
         {
            // A null result means no repository connection is configured
            // (TestPulseRepositoryConnection returns null when no connection is stored), so it is
            // reported as needing configuration rather than as an error.
            if (e.Result != null)
            {
               // The registration checks make blocking remote calls on the UI thread, and any
               // exception they throw is turned into a Critical status rather than escaping the
               // event handler.
               try
               {
                  // The connection works at this point; this checks that this platform
                  // installation is the one registered with the repository. A null registration
                  // means none exists yet, and any other value names a different installation.
                  if (IsPulseServiceRegistered())
                  {
                     ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Good, "The Newsfeed Repository status is good.");
                  }
                  else
                  {
                     string actualRegistration = GetRegisteredPulseService();
                     if (actualRegistration == null)
                     {
                        ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Warning, "The Newsfeed Platform has not been registered with the specified repository. Please verify and save the repository configuration.");
                     }
                     else
                     {
                        ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Critical, String.Format("Another Newsfeed Platform installation ({0}) is currently registered with the specified repository.", actualRegistration));
                     }
                  }
               }
               catch (Exception clientEx)
               {
                  ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Critical, String.Format("An error occurred while validating the Newsfeed Platform Repository registration.\n\n{0}", clientEx));
               }
            }
            else
            {
               ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Warning, "The Newsfeed Repository requires configuration.");
            }
         }
         else
         {
            if (e.Error is SqlException)
            {
               SqlException sqlException = (SqlException)e.Error;
               switch (sqlException.Number)
               {
                  // SQL Server error 2812 means a stored procedure could not be found, which is
                  // taken to mean the database lacks the repository schema.
                  case 2812:
                     {
                        ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Critical, "The Newsfeed Repository status is critical. The specified database is not a valid Newsfeed Repository.");
                     }

                     break;
                  // SQL Server Authentication Error
                  case 18456:
                     {
                        ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Critical, "The Newsfeed Repository status is critical. The specified credentials are not valid.");
                     }

                     break;
                  // Generic SQL Server error
                  default:
                     {
                        ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Critical, String.Format("The Newsfeed Repository status is critical.\n\n{0}", e.Error));
                     }

                     break;
               }
            }
            else
            {
               ApplicationModel.Default.SetPulseRepositoryStatus(ComponentStatus.Critical, String.Format("The Newsfeed Repository status is critical.\n\n{0}", e.Error));
            }
         }

         // we need to validate, auth proveder and adminm, notifications oly if the repo is good
         UpdateAuthenticationProviderStatus();
        // These checks read PulseRepositoryStatus, so they must run here, after the repository
        // status above has been set; on a Critical or Warning repository each sets its own status
        // to Unknown without starting a worker.
        UpdateAdministratorInfoStatus();
         UpdateNotificationProviderStatus();
         // The counts are read on the worker thread and return 0 unless the repository status is
         // Good at that moment, so this call must also come after the repository status is set.
         UpdatePulseCounts();
      }

      void UpdatePulseCounts()
      {
         InitializeUpdatePulseCountsStatusWorker();
         _updatePulseCountsStatusWorker.RunWorkerAsync();
      }

      void InitializeUpdatePulseCountsStatusWorker()
      {
         if (_updatePulseCountsStatusWorker != null)
            _updatePulseCountsStatusWorker.CancelAsync();

         _updatePulseCountsStatusWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
         _updatePulseCountsStatusWorker.DoWork += _updatePulseCountsStatusWorker_DoWork;
         _updatePulseCountsStatusWorker.RunWorkerCompleted += _updatePulseCountsStatusWorker_RunWorkerCompleted;
      }

      void _updatePulseCountsStatusWorker_DoWork(object sender, DoWorkEventArgs e)
      {
         try
         {
            // Both counts are fetched one after the other on the same worker thread; if the first
            // throws, the second is not attempted and the completed handler receives the error.
            int applicationCount = GetPulseApplicationCount();
            int userCount = GetPulseUserCount();
            List<int> counts = new List<int>();
            counts.Add(applicationCount);
            counts.Add(userCount);
            e.Result = counts;        
         }
         finally
         {
            e.Cancel = ((BackgroundWorker)sender).CancellationPending;
         }
      }

      void _updatePulseCountsStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         if (e.Cancelled || sender != _updatePulseCountsStatusWorker)
         {
            return;
         }

         if (e.Error == null)
         {
            List<int> results = e.Result as List<int>;
            // Any result that is not exactly two counts, application then user, is treated as
            // unknown and shows zero for both.
            if (results == null || results.Count != 2)
            {
               ApplicationModel.Default.SetPulseApplicationCount(0);
               ApplicationModel.Default.SetPulseUserCount(0);
            }
            else
            {
               ApplicationModel.Default.SetPulseApplicationCount(results[0]);
               ApplicationModel.Default.SetPulseUserCount(results[1]);
            }
         }
         else
         {
            // A failed count query is only logged and shows as zero; it does not change any
            // component status.
            ApplicationModel.Default.SetPulseApplicationCount(0);
            ApplicationModel.Default.SetPulseUserCount(0);
            Log.Error("Newsfeed object counts could not be retrieved.\n\n{0}", e.Error);
         }
      }

      /// <summary>
      /// Updates the notification provider status.
      /// </summary>
      private void UpdateNotificationProviderStatus()
      {
         // if the repository status is critical or warning, then we cannot determine the
         // notification status.

         if (ApplicationModel.Default.PulseRepositoryStatus == ComponentStatus.Critical ||
             ApplicationModel.Default.PulseRepositoryStatus == ComponentStatus.Warning)
         {
            ApplicationModel.Default.SetPulseNotificationProviderStatus(ComponentStatus.Unknown, string.Empty);
            return;
         }

         InitializeUpdateNotificationInfoStatusWorker();
         _updateNotificationProviderStatusWorker.RunWorkerAsync();
      }


      /// <summary>
      /// Initializes the email configuration status update thread.
      /// </summary>
      private void InitializeUpdateNotificationInfoStatusWorker()
      {
         if (_updateNotificationProviderStatusWorker != null)
            _updateNotificationProviderStatusWorker.CancelAsync();

         _updateNotificationProviderStatusWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
         _updateNotificationProviderStatusWorker.DoWork += _updateNotificationInfoStatusWorker_DoWork;
         _updateNotificationProviderStatusWorker.RunWorkerCompleted += _updateNotificationInfoStatusWorker_RunWorkerCompleted;
      }


      /// <summary>
      /// Performs the email configuration status update operation.
      /// </summary>
      private void _updateNotificationInfoStatusWorker_DoWork(object sender, DoWorkEventArgs e)
      {
         try
         {
            e.Result = GetPulseNotificationProvider();
         }
         finally
         {
            e.Cancel = ((BackgroundWorker)sender).CancellationPending;
         }
      }


      /// <summary>
      /// Handles the email configuration status worker completed event.
      /// </summary>
      private void _updateNotificationInfoStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         if (e.Cancelled || sender != _updateNotificationProviderStatusWorker)
            return;

         if (e.Error == null)
         {
            var config = e.Result as SmtpConfiguration;
            // A missing configuration and one with an empty SmtpServer are both reported as
            // needing setup; no other SMTP field is checked here.
            if (config == null ||
                String.IsNullOrEmpty(config.SmtpServer))
               ApplicationModel.Default.SetPulseNotificationProviderStatus(ComponentStatus.Warning, "Notification Server configuration is needed.");
            else
               ApplicationModel.Default.SetPulseNotificationProviderStatus(ComponentStatus.Good, "Notification Server configuration is complete.");
         }
         else
         {
            ApplicationModel.Default.SetPulseNotificationProviderStatus(ComponentStatus.Critical, String.Format("Notification Server configuration could not be retrieved.\n\n{0}", e.Error));
         }
      }

      /// <summary>
      /// Updates the administrator info status.
      /// </summary>
      private void UpdateAdministratorInfoStatus()
      {
         // if the repository status is critical or warning, then we cannot determine the
         // administrator info status.

         if (ApplicationModel.Default.PulseRepositoryStatus == ComponentStatus.Critical ||
             ApplicationModel.Default.PulseRepositoryStatus == ComponentStatus.Warning)
         {
            ApplicationModel.Default.SetPulseAdminInfoStatus(ComponentStatus.Unknown, null);
            return;
         }

         InitializeUpdateAdministratorInfoStatusWorker();
         _updateAdministratorInfoStatusWorker.RunWorkerAsync();
      }


      /// <summary>
      /// Initializes the administrator info status update thread.
      /// </summary>
      private void InitializeUpdateAdministratorInfoStatusWorker()
      {
         if (_updateAdministratorInfoStatusWorker != null)
            _updateAdministratorInfoStatusWorker.CancelAsync();

         _updateAdministratorInfoStatusWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
         _updateAdministratorInfoStatusWorker.DoWork += _updateAdministratorInfoStatusWorker_DoWork;
         _updateAdministratorInfoStatusWorker.RunWorkerCompleted += _updateAdministratorInfoStatusWorker_RunWorkerCompleted;
      }


      /// <summary>
      /// Performs the administrator info status update operation.
      /// </summary>
      private void _updateAdministratorInfoStatusWorker_DoWork(object sender, DoWorkEventArgs e)
      {
         try
         {
            e.Result = GetPulseAdminInfo();
         }
         finally
         {
            e.Cancel = ((BackgroundWorker)sender).CancellationPending;
         }
      }


      /// <summary>
      /// Handles the administrator info status worker completed event.
      /// </summary>
      private void _updateAdministratorInfoStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         if (e.Cancelled || sender != _updateAdministratorInfoStatusWorker)
            return;

         if (e.Error == null)
         {
            var info = e.Result as AdminInfo;
            // All three contact fields must be non-empty for a Good status; one blank field is
            // enough for a Warning.
            if (info == null ||
                String.IsNullOrEmpty(info.Name) ||
                String.IsNullOrEmpty(info.Email) ||
                String.IsNullOrEmpty(info.Phone))
               ApplicationModel.Default.SetPulseAdminInfoStatus(ComponentStatus.Warning, "Administrator contact information is needed.");
            else
               ApplicationModel.Default.SetPulseAdminInfoStatus(ComponentStatus.Good, "Administrator contact information is complete.");
         }
         else
         {
            ApplicationModel.Default.SetPulseAdminInfoStatus(ComponentStatus.Critical, String.Format("Administrator contact information could not be retrieved.\n\n{0}", e.Error));
         }
      }

      /// <summary>
      /// Updates the authentication provider status.
      /// </summary>
      private void UpdateAuthenticationProviderStatus()
      {
         // if the repository status is critical or warning, then we cannot determine the
         // authentication provider status.

         if (ApplicationModel.Default.PulseRepositoryStatus == ComponentStatus.Critical ||
             ApplicationModel.Default.PulseRepositoryStatus == ComponentStatus.Warning)
         {
            ApplicationModel.Default.SetPulseAuthenticationProviderStatus(ComponentStatus.Unknown, null);
            return;
         }

         InitializeUpdateAuthenticationProviderStatusWorker();
         _updateAuthenticationProviderStatusWorker.RunWorkerAsync();
      }


      /// <summary>
      /// Initializes the authentication provider status update thread.
      /// </summary>
      private void InitializeUpdateAuthenticationProviderStatusWorker()
      {
         if (_updateAuthenticationProviderStatusWorker != null)
            _updateAuthenticationProviderStatusWorker.CancelAsync();

         _updateAuthenticationProviderStatusWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
         _updateAuthenticationProviderStatusWorker.DoWork += _updateAuthenticationProviderStatusWorker_DoWork;
         _updateAuthenticationProviderStatusWorker.RunWorkerCompleted += _updateAuthenticationProviderStatusWorker_RunWorkerCompleted;
      }


      /// <summary>
      /// Performs the authentication provider status update operation.
      /// </summary>
      private void _updateAuthenticationProviderStatusWorker_DoWork(object sender, DoWorkEventArgs e)
      {
         try
         {
            e.Result = TestPulseAuthenticationProvider(null);
         }
         finally
         {
            e.Cancel = ((BackgroundWorker)sender).CancellationPending;
         }
      }


      /// <summary>
      /// Handles the authentication provider status worker completed event.
      /// </summary>
      private void _updateAuthenticationProviderStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         if (e.Cancelled || sender != _updateAuthenticationProviderStatusWorker)
            return;

         if (e.Error == null)
         {
            // Any non-null provider status counts as Good, whatever its value; null means no
            // endpoint is configured.
            if (e.Result != null)
               ApplicationModel.Default.SetPulseAuthenticationProviderStatus(ComponentStatus.Good, "The Authentication Provider status is good.");
            else
               ApplicationModel.Default.SetPulseAuthenticationProviderStatus(ComponentStatus.Warning, "The Authentication Provider requires configuration.");
         }
         else
         {
            ApplicationModel.Default.SetPulseAuthenticationProviderStatus(ComponentStatus.Critical, String.Format("The Authentication Provider status is critical.\n\n{0}", e.Error));
         }
      }


      /// <summary>
      /// Navigates to a given tab page.
      /// </summary>
      /// <param name="page">Page.</param>
      public void SelectTab(TabPage page)
      {
         _mainForm.SelectTab(page);
      }

        /// <summary>
        /// Returns a Pulse configuration service proxy.
        /// </summary>
        /// <returns>Pulse configuration service proxy.</returns>
        public IPulseConfigurationService GetPulseService()
        {
            // A new remoting proxy is created on each call, so every method here reaches the
            // platform service at the configured endpoint; the object URI is the endpoint plus "/"
            // plus the interface's full type name.
            return (IPulseConfigurationService)Activator.GetObject(typeof(IPulseConfigurationService), Settings.Default.PulsePlatformEndpoint + "/" + typeof(IPulseConfigurationService).ToString());
        }

        /// <summary>
        /// This gets all the database names on the server provided
        /// </summary>
        /// <param name="connectionInfo">The PulseConnection String</param>
        /// <returns></returns>
        public IDictionary<string, bool> GetExistingDatabases(PulseConnectionString connectionInfo)
        {
            var service = GetPulseService();
            return service.GetDatabases(connectionInfo);
        }


      /// <summary>
      /// Tests connections using a given connection string, or the configured connection string if none is provided.
      /// </summary>
      /// <param name="connectionInfo">Connection string. Pass null to test the configured settings.</param>
      /// <returns>Product repository version, or null if a connection could not be established.</returns>
      public string TestPulseRepositoryConnection(PulseConnectionString connectionInfo)
      {
         // A null argument means "test the stored settings"; if none are stored the method returns
         // null instead of calling the service.
         if (connectionInfo == null)
         {
            connectionInfo = GetPulseRepositoryConnection();
            if (connectionInfo == null)
               return null;
         }

         var service = GetPulseService();
         return service.GetDatabaseVersion(connectionInfo);
      }


      /// <summary>
      /// Obtains the repository connection string.
      /// </summary>
      /// <returns>Connection string.</returns>
      public PulseConnectionString GetPulseRepositoryConnection()
      {
         var service = GetPulseService();
         PulseConnectionString connectionString = service.GetConnectionString();
         // A connection string with an empty DataSource is treated the same as no configuration.
         if (connectionString != null && !String.IsNullOrEmpty(connectionString.DataSource))
            return connectionString;

         return null;
      }


      /// <summary>
      /// Gets the repository version.
      /// </summary>
       /// <returns>Repository version.</returns>
      public string GetPulseRepositoryVersion()
      {
         var service = GetPulseService();
         // Unlike TestPulseRepositoryConnection, this passes a possibly null connection straight
         // to the service.
         return service.GetDatabaseVersion(GetPulseRepositoryConnection());
      }


      /// <summary>
      /// Sets the Pulse repository connection string.
      /// </summary>
      /// <param name="connectionInfo">Connection string.</param>
      public void SetPulseRepositoryConnection(PulseConnectionString connectionInfo)
      {
         SetPulseRepositoryConnection(connectionInfo, true);
      }


      /// <summary>
      /// Sets the Pulse repository connection string.
      /// </summary>
      /// <param name="connectionInfo">Connection string.</param>
      /// <param name="updateStatus">If true, updates the status for the associated components.</param>
      public void SetPulseRepositoryConnection(PulseConnectionString connectionInfo, bool updateStatus)
      {
         var service = GetPulseService();
         // The service is updated first and the model second, so a remote failure leaves the model
         // unchanged; with updateStatus the whole status chain runs again.
         service.SetConnectionString(connectionInfo);
         ApplicationModel.Default.SetPulseRepository(connectionInfo);
         if (updateStatus)
            UpdateRepositoryStatus();
      }


      /// <summary>
      /// Obtains the new grooming info from the site DB
      /// </summary>
      /// <returns></returns>
      public GroomingInfo GetPulseGroomingInfo()
      {
         var service = GetPulseService();
         return service.GetGroomingInfo();

      }

      /// <summary>
      /// Sets the Pulse grooming info value
      /// </summary>
      /// <param name="groomingInfo">Grooming info value</param>
      public void SetPulseGroomingInfo(GroomingInfo groomingInfo)
      {
         var service = GetPulseService();
         service.SetGroomingInfo(groomingInfo);
      }

      /// <summary>
      /// Gets a count of Newsfeed Applications.
      /// </summary>
      /// <returns>The number of Newsfeed Applications.</returns>
      public int GetPulseApplicationCount()
      {
         // Reads the model's repository status; when called from the counts worker this is read
         // off the UI thread, and any status other than Good gives 0 without a remote call.
         if (ApplicationModel.Default.PulseRepositoryStatus == ComponentStatus.Good)
         {
            var service = GetPulseService();
            var pulseApplications = service.GetApplicationStatus(null);
            return pulseApplications.Count;
         }
         return 0;
      }

      /// <summary>
      /// Gets a count of Newsfeed Users.
      /// </summary>
      /// <returns>The number of Newsfeed Users.</returns>
      public int GetPulseUserCount()
      {
         if (ApplicationModel.Default.PulseRepositoryStatus == ComponentStatus.Good)
         {
            var service = GetPulseService();
            var pulseUsers = service.GetUserStatus(null);
            return pulseUsers.Count;
         }
         return 0;
      }

      /// <summary>
      /// Obtains the new administrator info from the repository.
      /// </summary>
      /// <returns>New administrator info.</returns>
      public AdminInfo GetPulseAdminInfo()
      {
         PulseConnectionString repoConnection = GetPulseRepositoryConnection();
         // Without a repository connection the admin info cannot be stored, so null is returned,
         // which the status check reports as a Warning.
         if (repoConnection == null)
            return null;

         var service = GetPulseService();
         return service.GetPulseAdminInfo();
      }


      /// <summary>
      /// Sets the administrator info in the repository.
      /// </summary>
      /// <param name="info">Information to register.</param>
      public void SetPulseAdminInfo(AdminInfo info)
      {
         SetPulseAdminInfo(info, true);
      }


      /// <summary>
      /// Sets the administrator info in the repository.
      /// </summary>
      /// <param name="info">Information to register.</param>
      /// <param name="updateStatus">If true, updates the status for the associated components.</param>
      public void SetPulseAdminInfo(AdminInfo info, bool updateStatus)
      {
         var service = GetPulseService();
         // The repository is written before the model, so the model reflects only values the
         // service accepted.
         service.SetPulseAdminInfo(info);
         ApplicationModel.Default.SetPulseAdminInfo(info);

         if (updateStatus)
            UpdateAdministratorInfoStatus();
      }


      /// <summary>
      /// Gets the new authentication provider endpoint from the repository.
      /// </summary>
      /// <returns>New authentication provider endpoint.</returns>
      public Uri GetPulseAuthenticationProvider()
      {
         var service = GetPulseService();
         return service.GetAuthenticationProvider();
      }


      /// <summary>
      /// Sets the new authentication provider endpoint in the repository.
      /// </summary>
      /// <param name="endpoint">New authentication provider endpoint.</param>
      public void SetPulseAuthenticationProvider(Uri endpoint)
      {
         SetPulseAuthenticationProvider(endpoint, true);
      }


      /// <summary>
      /// Sets the new authentication provider endpoint in the repository.
      /// </summary>
      /// <param name="endpoint">New authentication provider endpoint.</param>
      /// <param name="updateStatus">If true, updates the status for the associated components.</param>
      public void SetPulseAuthenticationProvider(Uri endpoint, bool updateStatus)
      {
         var service = GetPulseService();
         // Written remotely first, then in the model; with updateStatus only the authentication
         // status is rechecked, not the repository.
         service.SetAuthenticationProvider(endpoint);
         ApplicationModel.Default.SetPulseAuthenticationProvider(endpoint);

         if (updateStatus)
            UpdateAuthenticationProviderStatus();
      }


      /// <summary>
      /// Removes any Pulse service registration in the configured repository.
      /// </summary>
      public void RemovePulseServiceRegistration()
      {
         var service = GetPulseService();
         service.RemovePulseServiceRegistration();
      }


      /// <summary>
      /// Gets whether or not the configured service base URL is registered with the configured repository.
      /// </summary>
      /// <returns>True if this Pulse Platform instance is registered with the configured database.</returns>
      public bool IsPulseServiceRegistered()
      {
         var service = GetPulseService();
         return service.IsPulseServiceRegistered();
      }


      /// <summary>
      /// Obtains the Pulse service currently registered with the configured repository.
      /// </summary>
      public string GetRegisteredPulseService()
      {
         var service = GetPulseService();
         return service.GetRegisteredPulseService();
      }


      /// <summary>
      /// Tests access to an authentication endpoint.
      /// </summary>
      /// <param name="endpoint">Authentication endpoint. Pass null to test the currently-configured authentication endpoint.</param>
      /// <returns>Provider status, or null if it cannot be determined.</returns>
      public int? TestPulseAuthenticationProvider(Uri endpoint)
      {
         if (endpoint == null)
         {
            // If no configured authentication endpoint, test fails.

            endpoint = GetPulseAuthenticationProvider();
            // No configured endpoint yields null, which the status handler reports as needing
            // configuration.
            if (endpoint == null)
               return null;
         }

         var service = GetPulseService();
         return service.TestAuthenticationProvider(endpoint);
      }


      /// <summary>
      /// Gets a string describing provider features.
      /// </summary>
      /// <param name="endpoint">Authentication endpoint.</param>
      /// <returns>A string describing the provider features.</returns>
      public string GetPulseAuthenticationProviderConfig(Uri endpoint)
      {
         // A null endpoint returns null without contacting the service.
         if (endpoint == null)
            return null;

         var service = GetPulseService();
         return service.GetAuthenticationProviderConfig(endpoint);
      }


      /// <summary>
      /// Gets the notification provider.
      /// </summary>
      /// <returns>Email configuration information.</returns>
      public SmtpConfiguration GetPulseNotificationProvider()
      {
         var service = GetPulseService();
         return service.GetSmtpConfiguration();
      }


      /// <summary>
      /// Sets the notification provider.
      /// </summary>
      /// <param name="config">Email configuration information.</param>
      public void SetPulseNotificationProvider(SmtpConfiguration config)
      {
         SetPulseNotificationInfo(config, true);
      }


      /// <summary>
      /// Sets the notification provider.
      /// </summary>
      /// <param name="config">Email configuration information.</param>
      /// <param name="updateStatus">If true, updates the status for the associated components.</param>
      public void SetPulseNotificationInfo(SmtpConfiguration config, bool updateStatus)
      {
         var service = GetPulseService();
         // The service is updated before the model; the status check that follows is skipped when
         // the repository is Critical or Warning.
         service.SetSmtpConfiguration(config);
         ApplicationModel.Default.SetPulseNotificationProvider(config);

         if (updateStatus)
            UpdateNotificationProviderStatus();
      }


      /// <summary>
      /// Sends an email message.
      /// </summary>
      /// <param name="config">Email configuration information.</param>
      /// <param name="to">Send to address.</param>
      /// <param name="subject">Message subject.</param>
      /// <param name="body">Message body.</param>
      public void TestPulseNotificationProvider(SmtpConfiguration config, string to, string subject, string body)
      {
         var service = GetPulseService();
         service.TestSmtpConfiguration(config, to, subject, body);
      }


      /// <summary>
      /// Gets the list of Pulse applications registered with the configured Pulse repository.
      /// </summary>
      /// <returns>List of Pulse applications registered with the configured Pulse repository.</returns>
      public List<ApplicationStatus> GetPulseApplications()
      {
         var service = GetPulseService();
         return service.GetApplicationStatus(null);
      }


      /// <summary>
      /// Enables a given application in the configured repository.
      /// </summary>
      /// <param name="id">Application ID.</param>
      public void EnablePulseApplication(int id)
      {
         var service = GetPulseService();
         // Applications and users are both directory objects, so the same id-based service calls
         // handle both kinds.
         service.EnableDirectoryObject(id);
      }


      /// <summary>
      /// Disables a given application in the configured repository.
      /// </summary>
      /// <param name="id">Application ID.</param>
      public void DisablePulseApplication(int id)
      {
         var service = GetPulseService();
         service.DisableDirectoryObject(id);
      }


      /// <summary>
      /// Deletes a given application from the configured repository.
      /// </summary>
      /// <param name="id">Application ID.</param>
      public void DeletePulseApplication(int id)
      {
         var service = GetPulseService();
         service.DeleteDirectoryObject(id);
      }


      /// <summary>
      /// Gets the list of Pulse users registered with the configured Pulse repository.
      /// </summary>
      /// <returns>List of Pulse users registered with the configured Pulse repository.</returns>
      public List<UserStatus> GetPulseUsers()
      {
         var service = GetPulseService();
         return service.GetUserStatus(null);
      }


      /// <summary>
      /// Enables a given user in the configured repository.
      /// </summary>
      /// <param name="id">User ID.</param>
      public void EnablePulseUser(int id)
      {
         var service = GetPulseService();
         // Same directory-object call as for applications; the id alone selects the object.
         service.EnableDirectoryObject(id);
      }


      /// <summary>
      /// Disables a given user in the configured repository.
      /// </summary>
      /// <param name="id">User ID.</param>
      public void DisablePulseUser(int id)
      {
         var service = GetPulseService();
         service.DisableDirectoryObject(id);
      }


      /// <summary>
      /// Deletes a given user from the configured repository.
      /// </summary>
      /// <param name="id">User ID.</param>
      public void DeletePulseUser(int id)
      {
         var service = GetPulseService();
         service.DeleteDirectoryObject(id);
      }
   }
}

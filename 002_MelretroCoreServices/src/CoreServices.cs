using System;
using System.Collections.Generic;
using System.IdentityModel.Policy;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

using Melretro.CoreServices.Authentication;
using Melretro.CoreServices.Authorization;
using Melretro.CoreServices.Bus;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Common.Authentication;
using Melretro.CoreServices.Common.Core;
using Melretro.CoreServices.Common.Dashboard;
using Melretro.CoreServices.Common.Diagnostics.Web;
using Melretro.CoreServices.Common.Rest;
using Melretro.CoreServices.Helpers;
using Melretro.CoreServices.Properties;
using TracerX;
using System.ServiceModel.Web;

namespace Melretro.CoreServices
{
  /// <summary>
  /// This service runs within the security context of LOCAL SYSTEM.  Any files or
  /// repository information this service creates will be owned by and only accessible by 
  /// the SYSTEM user, unless we take action to change it.  This is the way the LocalSystem
  /// account works.  Run services as some NON-SYSTEM local or domain user account.
  /// </summary>
  public class CoreServices : ServiceBase
  {
    private static readonly Logger LogX = Logger.GetLogger("CoreServices");

    /// <summary>
    /// getNextGroomTime reads groomat, so this field must stay above nextGroomTime. Static
    /// initializers run in textual order.
    /// </summary>
    static DateTime groomat = DateTime.Now;
    static DateTime nextGroomTime = getNextGroomTime();

    private volatile bool _consoleMode;

    /// <summary>Signal thread to exit.</summary>
    private ManualResetEvent stopEvent;

    private WebServiceHost _authHost;
    private WebServiceHost _busHost;
    private WebServiceHost _dashboardHost;

    /// <summary>Create internal objects.</summary>
    public CoreServices()
    {
      using (LogX.InfoCall("CoreServices()"))
      {
        // This call is required by the Windows.Forms Designer.
        InitializeComponent();

        // ServiceBase doesn't provide cancellation, so we'll cancel ourselves via OnStop.
        _serviceCancellationToken = new CancellationTokenSource();
      }
    }

    private CancellationTokenSource _serviceCancellationToken;
    private Task _mainTask; // Run(), returns a Task which is a promise to fulfill our contract.
    private Task _workTask; // Initialize() returns a Task which allows us to wait for the longer initialization.

    /// <summary>True when we have fired up the service thread, and it has not exited on its own yet.</summary>
    internal bool IsRunning { get { return !_serviceCancellationToken.IsCancellationRequested; } }

    /// <summary>Runs the service from the console until a key is pressed.</summary>
    internal void RunFromConsole()
    {
      LogX.InfoFormat("Current FileTraceLevel = {0}", LogX.FileTraceLevel);
      Console.WriteLine("\nService is running.  Press Ctrl-C to stop service.");

      using (LogX.InfoCall("RunFromConsole"))
      {
        // Simulate the OnStart call.
        _consoleMode = true;
        OnStart(null);
        // Any key ends the console run, using the same OnStop path as the service manager.
        Console.ReadKey();
        LogX.Info("Exiting Service.");
        OnStop();
      }
    }

    ///<summary>Fires up the worker thread, Run().  The Run thread will handle requests from GUIs and agents.</summary>
    protected override void OnStart(string[] args)
    {
      using (LogX.InfoCall("OnStart"))
      {
        // Kickoff a main thread for this service, which will exit when OnStop is called.
        LogX.Info("Starting main thread...");
        _mainTask = new Task(Run, _serviceCancellationToken.Token);
        _mainTask.Start();
      }
    }

    /// <summary>
    /// Stop this service.  OnStop may be called from a signal handler in another thread.
    /// </summary>
    protected override void OnStop()
    {
      using (LogX.InfoCall("OnStop"))
      {
        LogX.Info("Shutdown beginning...");
        // OnStop before OnStart returns without cancelling anything.
        if (_mainTask == null) return;

        // Signal all the threads to shutdown.
        _serviceCancellationToken.Cancel();

        // Wait for the main thread to complete.
        _mainTask.Wait();

        // Extra time will help until we can refactor everything to shut down quicker
        if (_workTask != null && !_workTask.IsCompleted)
        {
          //Only asking for more time here when we are NOT testing in the Debugger, 
          //otherwise the total time spends sleeping triggers a win32 service exception
          if (Environment.UserInteractive == false)
            RequestAdditionalTime(30000);
          // The result is ignored, so shutdown continues even if Initialize is still running after
          // 15 seconds. Extra time is requested only when running as a service.
          _workTask.Wait(TimeSpan.FromMilliseconds(15000));
        }
      }
    }

    ///<summary>
    /// Fires when the operating system is shut down or restarted.  Both OnShutdown and OnStop
    /// appear to fire when the operating system shuts down, so we need to worry about thread safety.
    /// Also, we may have limited/no computing time available here to do real work.
    ///</summary>
    protected override void OnShutdown()
    {
      using (LogX.InfoCall("OnShutdown"))
      {
        // Stop() makes the service manager call OnStop again. That second pass re-cancels the
        // already cancelled token and waits on a finished main task, so it returns quickly.
        OnStop();
        Stop();
      }
    }

    /// <summary>The main thread for this service.  Wakes up periodically to do work.</summary>
    protected void Run()
    {
      using (LogX.InfoCall("Run"))
      {
        try
        {
          try
          {
            // Initialize the repository and start the web services.
            InitializeRepository();
            // The endpoints are open before Initialize runs. Requests can arrive before
            // CoreServicesApplicationID and the outbound Authorization header are set.
            StartWebServices();

            var ct = _serviceCancellationToken.Token;

            // A separate work-thread will continue the Initialization while we wait.
            var initTask = Task.Factory.StartNew(Initialize, ct);
            _workTask = initTask;
            // This throws OperationCanceledException if stop is requested during initialization.
            // It throws AggregateException if Initialize itself threw, and either way Run ends.
            initTask.Wait(ct);

            var waitHandle = ct.WaitHandle;
            // Keep doing work until OnStop is called.
            while (true)
            {
              try
              {
                ct.ThrowIfCancellationRequested();
                CheckGrooming();
                // The wait returns as soon as the token is cancelled, so stopping does not wait
                // out the full 5 seconds. Grooming is checked about every 5 seconds.
                waitHandle.WaitOne(TimeSpan.FromSeconds(5));
              }
              catch (ThreadInterruptedException)
              {
                LogX.Info("sleepus interruptus.");
              }
            } //while
          }
          catch (AggregateException ae) // TPL Task based processing likes to wrap exceptions
          {
            LogX.Error("Run cancelled due to exception: ", ae.InnerException);
            return;
          }
          catch (Exception ex)
          {
            // Cancellation is the normal stop path, so it is logged as info rather than as an
            // error.
            if (ex is OperationCanceledException)
            {
              LogX.Info("Run cancelled");
            }
            else
            {
              LogX.Error("Run cancelled due to exception: ", ex);
            }
            return;
          }
        }
        finally
        {
          // This runs on every exit, including failures in InitializeRepository or
          // StartWebServices.
          StopWebServices();
        }
      }
    }

    protected void InitializeRepository()
    {
      Repository.RepositoryManager.Initialize(Constants.RepositoryHost, Constants.RepositoryDatabase, _serviceCancellationToken.Token, true);
    }

    /// <summary>
    /// Initialize stuff. Then return to the Run function, which serves queued messages.
    /// </summary>
    internal void Initialize()
    {
      using (LogX.InfoCall("Initialize"))
      {
        string initUsers;

        // Version of this plugin, used for app registration.
        var version = Assembly.GetExecutingAssembly().GetName().Version;

        initUsers = Constants.InitialUsers;
        // An empty setting falls back to DOMAIN\Administrator of the running account. Several
        // users are separated by ';', so "A\x;A\y" gives two.
        if (string.IsNullOrEmpty(initUsers))
          initUsers = string.Format("{0}\\{1}", Environment.UserDomainName, "Administrator");

        var coreService = RepositoryHelper.Initialize(Constants.BaseUrl, version.ToString(), initUsers.Split(';'));

        // When null, CoreServicesApplicationID keeps its previous value, and the service user's
        // claims below carry that value.
        if (coreService == null)
        {
          LogX.Error("Initialize may not have completed successfully.  Returned application is null.");
        }
        else
        {
          //store coreservice productid in a static var; it is used in many APIs for application id
          Constants.CoreServicesApplicationID = coreService.Id;
        }

        // Make the ServiceUser -- the only user Core Services can authenticate/authorize.
        var serviceUser = new PluginCommon.AuthenticatedUser
        {
          User = new PluginCommon.User { Id = RepositoryHelper.ServiceUserId, Account = "ServiceUser", IsEnabled = true },
        };
        var claims = new PluginCommon.UserApplication { ApplicationId = Constants.CoreServicesApplicationID };
        claims.Claims.Add(new PluginCommon.UserApplicationClaim { ClaimType = System.IdentityModel.Claims.ClaimTypes.NameIdentifier, Resource = serviceUser.User.Account, Right = System.IdentityModel.Claims.Rights.Identity });
        claims.Claims.Add(new PluginCommon.UserApplicationClaim { ClaimType = System.IdentityModel.Claims.ClaimTypes.PPID, Resource = serviceUser.User.Id.ToString(), Right = System.IdentityModel.Claims.Rights.PossessProperty });
        claims.Claims.Add(new PluginCommon.UserApplicationClaim { ClaimType = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role", Resource = "admin", Right = System.IdentityModel.Claims.Rights.PossessProperty });
        claims.Claims.Add(new PluginCommon.UserApplicationClaim { ClaimType = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role", Resource = "user", Right = System.IdentityModel.Claims.Rights.PossessProperty });
        serviceUser.ApplicationClaims.Add(claims);

        // All outbound requests MUST include this authorization header.
        RestClient.StandardHeaders.Add(System.Net.HttpRequestHeader.Authorization, serviceUser.GetAuthorizationHeader());

        // An add-in startup failure is logged, not thrown, so Initialize still completes and Run
        // enters its loop.
        try
        {
              //Start-up REST event processor
              Productplugins.Instance.StartAddIns();
        }
        catch(Exception ex)
        {
             LogX.ErrorFormat("Unable to Start AddIn, Error : {0}", ex.Message);
        }
      }

    }//Initialize

    /// <summary>
    /// Creates the host provides the main WCF access methods for the service.
    /// </summary>
    internal void StartWebServices()
    {
      using (LogX.InfoCall("StartWebServices"))
      {
        try
        {
        // Create ServiceHost
        _authHost = new WebServiceHost(typeof(Authenticate), new[] { new Uri(Constants.BaseUrl + "/authenticate") });

        // Add Endpoints
        var basicHttpBinding = new WebHttpBinding(WebHttpSecurityMode.TransportCredentialOnly);
        basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
        var rb = _authHost.AddServiceEndpoint(typeof(IAuthenticate), basicHttpBinding, "basic");
        rb.Behaviors.Add(new ErrorHandlerBehavior());
        rb.Behaviors.Add(new WebHttpBehaviorEx { HelpEnabled = true });
        var ntlmHttpBinding = new WebHttpBinding(WebHttpSecurityMode.TransportCredentialOnly);
        ntlmHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Ntlm;
        var rn = _authHost.AddServiceEndpoint(typeof(IAuthenticate), ntlmHttpBinding, "ntlm");
        rn.Behaviors.Add(new ErrorHandlerBehavior());
        rn.Behaviors.Add(new WebHttpBehaviorEx { HelpEnabled = true });

        // Add security handling classes (Custom auth)
        _authHost.Credentials.UserNameAuthentication.UserNamePasswordValidationMode = UserNamePasswordValidationMode.Custom;
        _authHost.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator = new CustomUserValidator();
        // This one policy list is shared by all three hosts.
        var policies = new List<IAuthorizationPolicy>();
        policies.Add(new CustomAuthorizationPolicy());
        _authHost.Authentication.ServiceAuthenticationManager = new CustomAuthenticationManager();
        _authHost.Authorization.ServiceAuthorizationManager = new CustomAuthorizationManager();
        _authHost.Authorization.ExternalAuthorizationPolicies = policies.AsReadOnly();
        
        // bus host
            var busProvider = new BusService(); 
        // Passing an instance rather than a type makes this a singleton host. WCF requires the
        // service type to declare InstanceContextMode.Single, or Open fails.
        _busHost = new WebServiceHost(busProvider, new Uri(Constants.BaseUrl+"/") );

        var busWebBinding = new WebHttpBinding(WebHttpSecurityMode.TransportCredentialOnly);
        busWebBinding.MaxReceivedMessageSize = Int32.MaxValue;
        // Only the request body is streamed, so large uploads to RegisterProduct are not buffered
        // whole. The response is still buffered and bounded by MaxBufferSize.
        busWebBinding.TransferMode = TransferMode.StreamedRequest;
        busWebBinding.MaxBufferPoolSize = Int32.MaxValue;
        busWebBinding.MaxBufferSize = Int32.MaxValue;
            
        var rbc = _busHost.AddServiceEndpoint(typeof(IBusService), busWebBinding, "RegisterProduct");
        rbc.Behaviors.Add(new ErrorHandlerBehavior());
        rbc.Behaviors.Add(new WebHttpBehaviorEx { HelpEnabled = true });

        var busRestBinding = new WebHttpBinding(WebHttpSecurityMode.TransportCredentialOnly);
        // This endpoint keeps the binding defaults, so its requests are limited to 65536 bytes,
        // unlike RegisterProduct.
        var busHttpEp = _busHost.AddServiceEndpoint(typeof(IBusService), busRestBinding, "");
        busHttpEp.Behaviors.Add(new ErrorHandlerBehavior());
        busHttpEp.Behaviors.Add(new WebHttpBehaviorEx { HelpEnabled = true });

        // With EnableSecurity off, the bus and dashboard hosts run without the custom
        // authentication and authorization managers. The authenticate host always has them.
        if (Settings.Default.EnableSecurity)
        {
          _busHost.Authentication.ServiceAuthenticationManager = new CustomAuthenticationManager();
          _busHost.Authorization.ServiceAuthorizationManager = new CustomAuthorizationManager();
          _busHost.Authorization.ExternalAuthorizationPolicies = policies.AsReadOnly();
        }
        
        // Dashboard

            _dashboardHost = new WebServiceHost(typeof(DashboardService), new Uri(Constants.DashboardUrl ?? ""));

            var dashboardBinding = new WebHttpBinding(WebHttpSecurityMode.TransportCredentialOnly);

            var en = _dashboardHost.AddServiceEndpoint(typeof(IDashboardService), dashboardBinding, "");
            en.Behaviors.Add(new ErrorHandlerBehavior());
            en.Behaviors.Add(new WebHttpBehaviorEx { HelpEnabled = true });

            if (Settings.Default.EnableSecurity)
            {
                _dashboardHost.Authentication.ServiceAuthenticationManager = new CustomAuthenticationManager();
                _dashboardHost.Authorization.ServiceAuthorizationManager = new CustomAuthorizationManager();
                _dashboardHost.Authorization.ExternalAuthorizationPolicies = policies.AsReadOnly();
            }

        // Open the endpoints
        _authHost.Open();
        LogX.Info("Authentication REST Service started...");

        _busHost.Open();
        LogX.Info("Bus REST Service started...");

        _dashboardHost.Open();
        LogX.Info("Dasboard REST Service started...");
        }
        catch (Exception ex)
        {
            LogX.Error(ex);
            throw;
        }
      }//using
    }//StartWebServices

    internal void StopWebServices()
    {
      using (LogX.InfoCall("StopWebServices"))
      {
        try
        {
          // Only Opened or Opening hosts are closed; Created or Faulted hosts are left alone. An
          // exception from one Close is logged and not rethrown, which skips the hosts after it.
          if (_authHost != null &&
              (_authHost.State == CommunicationState.Opened || _authHost.State == CommunicationState.Opening))
          {
            LogX.Info("Stopping the Authentication REST Service...");
            _authHost.Close();
          }
          if (_busHost != null &&
              (_busHost.State == CommunicationState.Opened || _busHost.State == CommunicationState.Opening))
          {
            LogX.Info("Stopping the Bus REST Service...");
            _busHost.Close();
          }
          if (_dashboardHost != null &&
              (_dashboardHost.State == CommunicationState.Opened || _dashboardHost.State == CommunicationState.Opening))
          {
            LogX.Info("Stopping the Dashboard REST Service...");
            _dashboardHost.Close();
          }
        }
        catch (Exception e)
        {
          LogX.Error(e);
        }
      }
    }

    /// <summary> May trigger grooming. </summary>
    internal void CheckGrooming()
    {
      // A GroomingPeriod of 0 disables grooming. The next time is moved forward before grooming
      // starts, so the 5-second loop does not launch it again within the period.
      if (DateTime.Now <= nextGroomTime || Constants.GroomingPeriod == 0)
        return;
      nextGroomTime = getNextGroomTime();

      // Grooming runs on a separate task. Its exceptions are not observed here.
      Task.Factory.StartNew(() => RepositoryHelper.GroomRepository());
    }

    /// <summary> Go sweat this in OnStart() or OnStop() so as not to hold up the Windows Service Control Manager. </summary>
    /// <returns></returns>
    private static DateTime getNextGroomTime()
    {
      // groomat only moves once it has passed, and always by a full period from now. For example,
      // with a period of 60 checked 2 minutes late, the next time is now plus 60 minutes, with no
      // catch-up run.
      DateTime now = DateTime.Now;
      if (now > groomat)
        groomat = now + TimeSpan.FromMinutes(Constants.GroomingPeriod);
      return groomat;
    }

    #region Component Designer generated code
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.CanShutdown = true;
      this.ServiceName = "Melretro Core Services";
    }
    #endregion Component Designer generated code

    /// <summary>Dispose any unmanaged objects we might have created when we were constructed.</summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }
    // CoreServices.cs
  }
}

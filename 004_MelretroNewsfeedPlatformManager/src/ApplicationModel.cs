using System;
using System.Threading;
using Melretro.Newsfeed.Core.Database;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.PlatformManager
{
  /// <summary>
  /// Represents this app's current configuration.
  /// </summary>
  class ApplicationModel
  {
    private static readonly TracerX.Logger Log = TracerX.Logger.GetLogger("ApplicationModel");

    private ApplicationModel()
    {
      // Statuses start as Unknown and counts at zero. Configuration values and status messages
      // stay null until their setters run.
      this.PulseRepositoryStatus = ComponentStatus.Unknown;
      this.PulseAuthenticationProviderStatus = ComponentStatus.Unknown;
      this.PulseNotificationProviderStatus = ComponentStatus.Unknown;
	    this.PulseAdminInfoStatus = ComponentStatus.Unknown;

      this.PulseApplicationCount = 0;
      this.PulseUserCount = 0;
    }

    #region Singleton Class

    /// <summary>
    /// Gets the default instance of the application model object.
    /// </summary>
    public static ApplicationModel Default
    {
      get { return DefaultInstance; }
    }

    /// <summary>
    /// Created once during type initialization, which the CLR runs a single time; the private
    /// constructor keeps this the only instance.
    /// </summary>
    private static readonly ApplicationModel DefaultInstance = new ApplicationModel();

    #endregion

    /// <summary>
    /// Runs an event handler on the main form's thread, since this object is also used in
    /// a separate thread.
    /// </summary>
    private static void InvokeMainForm(EventHandler handler)
    {
      // Post a message to the thread that runs the main form to invoke the event
      // handler, so the main form's code can run on its UI thread. This prevents
      // problems when the event handler tries to update the UI, which must be done
      // on its thread.

      if (ApplicationController.Default.MainForm != null)
        ApplicationController.Default.MainForm.BeginInvoke(handler);
    }

    /// <summary>
    /// Sets the current repository connection information being used by the application.
    /// Raises PulseRepositoryChanged event.
    /// </summary>
    /// <param name="connectionInfo"></param>
    public void SetPulseRepository(PulseConnectionString connectionInfo)
    {
      // Null is accepted and still raises the changed event; the repository status is not touched
      // here.
      this.PulseRepository = connectionInfo;

      // Only background threads are marshaled to the main form. A foreground thread, including the
      // UI thread, raises the event synchronously on itself. Marshaled handlers run after this
      // method has returned, and they read whatever the properties hold at that later time.
      if (Thread.CurrentThread.IsBackground)
      {
        // When an EventHandler is posted through BeginInvoke with no arguments, Windows Forms
        // passes the main form as sender and EventArgs.Empty. Subscribers therefore see the form
        // as sender on this path, but this model on the synchronous path below.
        EventHandler handler = OnPulseRepositoryChanged;
        // If the main form does not exist yet or has been cleared, the change is stored but no
        // event is ever delivered for it.
        InvokeMainForm(handler);
      }
      else
        OnPulseRepositoryChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Gets the current repository connection information.
    /// This doesn't mean the configuration is valid.
    /// </summary>
    public PulseConnectionString PulseRepository { get; private set; }

    /// <summary>
    /// The repository connection has changed.
    /// </summary>
    private void OnPulseRepositoryChanged(object obj, EventArgs args)
    {
      if (PulseRepositoryChanged != null)
        PulseRepositoryChanged(obj, args);
    }
    public event EventHandler PulseRepositoryChanged;

    /// <summary>
    /// Announces a change in repository connection status.
    /// </summary>
    /// <param name="status">The overall status.</param>
    /// <param name="message">Optional message that describes the status.</param>
    public void SetPulseRepositoryStatus(ComponentStatus status, string message)
    {
      // Raise the PulseRepositoryStatusChanged event if the repository status has changed,
      // or if it is said to be unavailable for a different reason, which may indicate a different problem.
      if (this.PulseRepositoryStatus != status || this.PulseRepositoryStatusMessage != message)
      {
        // String != compares by value, so the same status with an equal message, or null with
        // null, raises nothing. A different message with the same status still raises the event.
        this.PulseRepositoryStatus = status;
        this.PulseRepositoryStatusMessage = message;

        if (Thread.CurrentThread.IsBackground)
        {
          EventHandler handler = OnRepositoryStatusChanged;
          InvokeMainForm(handler);
        }
        else
          OnRepositoryStatusChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// The repository connection status has changed.
    /// </summary>
    private void OnRepositoryStatusChanged(object obj, EventArgs args)
    {
      if (PulseRepositoryStatusChanged != null)
        PulseRepositoryStatusChanged(obj, args);
    }
    public event EventHandler PulseRepositoryStatusChanged;

    /// <summary>
    /// Gets the status of the repository connection.
    /// </summary>
    public ComponentStatus PulseRepositoryStatus { get; private set; }

    /// <summary>
    /// Gets an optional message that describes the repository status.
    /// </summary>
    public string PulseRepositoryStatusMessage { get; private set; }

    /// <summary>
    /// Gets the Pulse Admin Info from the repository.
    /// </summary>
    public AdminInfo PulseAdminInfo { get; private set; }

    /// <summary>
    /// Sets the admin info.
    /// </summary>
    /// <param name="adminInfo"></param>
    public void SetPulseAdminInfo(AdminInfo adminInfo)
    {
      // The event is raised on every call, including when the same or a null AdminInfo is passed.
      this.PulseAdminInfo = adminInfo;

      if (Thread.CurrentThread.IsBackground)
      {
        EventHandler handler = this.OnPulseAdminInfoChanged;
        InvokeMainForm(handler);
      }
      else
        this.OnPulseAdminInfoChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Triggers any event handler that has registered for admin info changes.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="args"></param>
    private void OnPulseAdminInfoChanged(object obj, EventArgs args)
    {
      if (this.PulseAdminInfoChanged != null)
        this.PulseAdminInfoChanged(obj, args);
    }
    public event EventHandler PulseAdminInfoChanged;

    /// <summary>
    /// Gets the status of the Admin Info.
    /// </summary>
    public ComponentStatus PulseAdminInfoStatus { get; private set; }

    /// <summary>
    /// Sets the status of the Admin Info.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="message"></param>
    public void SetPulseAdminInfoStatus(ComponentStatus status, string message)
    {
      // Unlike the repository status, this raises the event on every call, even when status and
      // message are unchanged.
      this.PulseAdminInfoStatus = status;
      this.PulseAdminInfoStatusMessage = message;

      if (Thread.CurrentThread.IsBackground)
      {
        EventHandler handler = this.OnPulseAdminInfoStatusChanged;
        InvokeMainForm(handler);
      }
      else
        this.OnPulseAdminInfoStatusChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Triggers any event handler that has registered for status changes.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="args"></param>
    private void OnPulseAdminInfoStatusChanged(object obj, EventArgs args)
    {
      if (this.PulseAdminInfoStatusChanged != null)
        this.PulseAdminInfoStatusChanged(obj, args);
    }
    public event EventHandler PulseAdminInfoStatusChanged;

    /// <summary>
    /// Gets an optional message that describes the admin info status.
    /// </summary>
    public string PulseAdminInfoStatusMessage { get; private set; }

    /// <summary>
    /// Sets the current authentication service endpoint being used by the application.
    /// Raises PulseAuthenticationProviderChanged event.
    /// </summary>
    /// <remarks>
    /// After raising the event, it sets the provider status to Warning if the endpoint is empty.
    /// </remarks>
    /// <param name="endpoint">Authentication service endpoint.</param>
    public void SetPulseAuthenticationProvider(Uri endpoint)
    {
      // Assigned before the event so synchronous handlers already read the new endpoint.
      this.PulseAuthenticationProvider = endpoint;

      if (Thread.CurrentThread.IsBackground)
      {
        EventHandler handler = OnPulseAuthenticationProviderChanged;
        InvokeMainForm(handler);
      }
      else
        OnPulseAuthenticationProviderChanged(this, EventArgs.Empty);

      // This runs after the changed event is raised or queued, so ProviderChanged subscribers
      // still see the previous status. BeginInvoke posts in order, so on a background thread the
      // Warning status event arrives after the changed event. A non-null endpoint leaves the
      // existing status untouched.
      if (this.PulseAuthenticationProvider == null)
      {
        this.SetPulseAuthenticationProviderStatus(ComponentStatus.Warning, "The Newsfeed Authentication Provider has not been configured.");
      } 
    }

    /// <summary>
    /// Current Pulse authentication service endpoint.
    /// </summary>
    public Uri PulseAuthenticationProvider { get; private set; }

    /// <summary>
    /// The Pulse authentication provider has changed.
    /// </summary>
    private void OnPulseAuthenticationProviderChanged(object obj, EventArgs args)
    {
      if (PulseAuthenticationProviderChanged != null)
        PulseAuthenticationProviderChanged(obj, args);
    }
    public event EventHandler PulseAuthenticationProviderChanged;

    /// <summary>
    /// Updates the status of Pulse authentication service endpoint.
    /// </summary>
    /// <remarks>Raises PulseAuthenticationProviderStatusChanged event.</remarks>
    /// <param name="status">The status.</param>
    /// <param name="message">Optional message that describes the status.</param>
    public void SetPulseAuthenticationProviderStatus(ComponentStatus status, string message)
    {
      // The event is raised on every call, including the Warning set when the endpoint is cleared,
      // even if that Warning was already current.
      this.PulseAuthenticationProviderStatus = status;
      this.PulseAuthenticationProviderStatusMessage = message;
      
      if (Thread.CurrentThread.IsBackground)
      {
        EventHandler handler = OnPulseAuthenticationProviderStatusChanged;
        InvokeMainForm(handler);
      }     
      else
        OnPulseAuthenticationProviderStatusChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// The Pulse authentication provider status has changed.
    /// </summary>
    private void OnPulseAuthenticationProviderStatusChanged(object obj, EventArgs args)
    {
      if (PulseAuthenticationProviderStatusChanged != null)
        PulseAuthenticationProviderStatusChanged(obj, args);
    }
    public event EventHandler PulseAuthenticationProviderStatusChanged;

    /// <summary>
    /// Gets the status of the Pulse authentication provider.
    /// </summary>
    public ComponentStatus PulseAuthenticationProviderStatus { get; private set; }

    /// <summary>
    /// Gets an optional message that describes the authentication provider status.
    /// </summary>
    public string PulseAuthenticationProviderStatusMessage { get; private set; }

    /// <summary>
    /// Sets the current notification provider being used by the application.
    /// Raises PulseNotificationProviderChanged event.
    /// </summary>
    /// <param name="config"></param>
    public void SetPulseNotificationProvider(SmtpConfiguration config)
    {
      // Null is accepted and raises the changed event. Unlike the authentication provider, no
      // status is set for an unconfigured notification provider.
      PulseNotificationProvider = config;

      if (Thread.CurrentThread.IsBackground)
      {
        EventHandler handler = OnPulseNotificationProviderChanged;
        InvokeMainForm(handler);
      }
      else
        OnPulseNotificationProviderChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Gets the Newsfeed notification provider (SMTP configuration).
    /// </summary>
    public SmtpConfiguration PulseNotificationProvider { get; private set; }

    /// <summary>
    /// Newsfeed notification provider has changed.
    /// </summary>
    private void OnPulseNotificationProviderChanged(object obj, EventArgs args)
    {
      if (PulseNotificationProviderChanged != null)
        PulseNotificationProviderChanged(obj, args);
    }
    public event EventHandler PulseNotificationProviderChanged;

    /// <summary>
    /// Updates the status of the notification provider.
    /// </summary>
    /// <remarks>Raises PulseNotificationProviderStatusChanged event.</remarks>
    /// <param name="status"></param>
    /// <param name="message"></param>
    public void SetPulseNotificationProviderStatus(ComponentStatus status, string message)
    {
      // The event is raised on every call; there is no unchanged-value check as in the repository
      // status.
      this.PulseNotificationProviderStatus = status;
      this.PulseNotificationProviderStatusMessage = message;

      if (Thread.CurrentThread.IsBackground)
      {
        EventHandler handler = OnPulseNotificationProviderStatusChanged;
        InvokeMainForm(handler);
      }
      else
        OnPulseNotificationProviderStatusChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Gets the status of the Newsfeed notification provider.
    /// </summary>
    public ComponentStatus PulseNotificationProviderStatus { get; private set; }

    /// <summary>
    /// Gets an optional message that describes the notification provider status.
    /// </summary>
    public string PulseNotificationProviderStatusMessage { get; private set; }

    /// <summary>
    /// Newsfeed notification provider status has changed.
    /// </summary>
    private void OnPulseNotificationProviderStatusChanged(object obj, EventArgs args)
    {
      if (PulseNotificationProviderStatusChanged != null)
        PulseNotificationProviderStatusChanged(obj, args);
    }
    public event EventHandler PulseNotificationProviderStatusChanged;

    #region Counts

    /// <summary>
    /// Gets the count of the number of registered applications in the Newsfeed environment.
    /// </summary>
    public int PulseApplicationCount { get; private set; }

    /// <summary>
    /// Announces a change in the application count.
    /// </summary>
    /// <param name="count"></param>
    public void SetPulseApplicationCount(int count)
    {
      // A repeated count raises nothing; the initial zero is never announced until a different
      // value arrives.
      if (PulseApplicationCount != count)
      {
        PulseApplicationCount = count;

        if (Thread.CurrentThread.IsBackground)
        {
          // Application and user counts share PulseCountsChanged, so handlers cannot tell which
          // count moved and should read both.
          EventHandler handler = OnPulseCountsChanged;
          InvokeMainForm(handler);
        }
        else
          OnPulseCountsChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Gets the count of the number of permitted users in the Newsfeed environment.
    /// </summary>
    public int PulseUserCount { get; private set; }

    /// <summary>
    /// Announces a change in the user count.
    /// </summary>
    /// <param name="count"></param>
    public void SetPulseUserCount(int count)
    {
      if (PulseUserCount != count)
      {
        PulseUserCount = count;

        if (Thread.CurrentThread.IsBackground)
        {
          EventHandler handler = OnPulseCountsChanged;
          InvokeMainForm(handler);
        }
        else
          OnPulseCountsChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// The application or user count has changed.
    /// </summary>
    private void OnPulseCountsChanged(object obj, EventArgs args)
    {
      if (PulseCountsChanged != null)
        PulseCountsChanged(obj, args);
    }
    public event EventHandler PulseCountsChanged;

    #endregion
  }
}

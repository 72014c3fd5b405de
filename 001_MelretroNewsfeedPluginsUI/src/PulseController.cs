using System;
using System.Windows.Forms;
using Melretro.Newsfeed.Plugins.UI.Views;

namespace Melretro.Newsfeed.Plugins
{
    /// <summary>
    /// The plug-in's face to its host program. The host initializes it with the platform service's
    /// endpoint, asks it for views and places each view the ViewChanged event hands it; the views
    /// call back here to change view, log in, or ask the host for more information or an action
    /// (such as "ShowHelp" with a topic).
    /// </summary>
    public sealed class PulseController
    {
        private static readonly PulseController _default = new PulseController();

        private string _lastLoginAccount;
        private Control _currentView;

        private PulseController()
        {
        }

        public static PulseController Default
        {
            get { return _default; }
        }

        /// <summary>Raised with each view the host should show in place of the previous one.</summary>
        public event EventHandler<PulseViewEventArgs> ViewChanged;

        /// <summary>Raised after an account has logged in.</summary>
        public event EventHandler<PulseLogInEventArgs> LoggedIn;

        /// <summary>Raised when the user asks to learn more about the Newsfeed.</summary>
        public event EventHandler MoreInfoRequested;

        /// <summary>Raised when a view asks the host application to do something, e.g. show a help topic.</summary>
        public event EventHandler<ApplicationActionEventArgs> ApplicationActionRequested;

        /// <summary>
        /// Points the plug-in at the platform service (a tcp:// address), names the hosting
        /// application as it is registered with the platform, and remembers the account that logged
        /// in last, which the welcome page offers to log in again. Nobody is logged in afterwards.
        /// </summary>
        public void Initialize(string pulsePlatformEndpoint, string applicationName, string lastLoginAccount)
        {
            PulseModel.Default.Initialize(pulsePlatformEndpoint, applicationName);
            _lastLoginAccount = lastLoginAccount;
        }

        /// <summary>
        /// Builds the view of the given type and hands it to the host. The account pages need a
        /// logged-in user.
        /// </summary>
        public void ShowView(PulseViewType viewType)
        {
            Control view;
            switch (viewType)
            {
                case PulseViewType.ActionRequired:
                    var actionRequiredView = new ActivityFeedActionRequiredView();
                    actionRequiredView.Initialize(_lastLoginAccount);
                    view = actionRequiredView;
                    break;
                case PulseViewType.PulseUnavailable:
                    view = new Label
                    {
                        Text = "The Melretro Newsfeed is not available. Make sure the Newsfeed platform service is running and can be reached, or contact your Newsfeed administrator.",
                        Font = new System.Drawing.Font("Arial", 11.25F),
                        Padding = new Padding(10),
                        BackColor = System.Drawing.Color.White
                    };
                    break;
                case PulseViewType.MyAccountSettings:
                case PulseViewType.MyNotificationSettings:
                    if (PulseModel.Default.CurrentUser == null)
                    {
                        throw new InvalidOperationException("No Newsfeed account is logged in.");
                    }
                    var accountSettingsView = new AccountSettingsView();
                    accountSettingsView.ShowView(viewType == PulseViewType.MyAccountSettings ? AccountSettingsViewType.General : AccountSettingsViewType.Notifications);
                    view = accountSettingsView;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("viewType");
            }

            view.Dock = DockStyle.Fill;
            _currentView = view;
            var handler = ViewChanged;
            if (handler != null)
            {
                handler(this, new PulseViewEventArgs(viewType, view));
            }
        }

        /// <summary>Refreshes the current view, when it is one that refreshes.</summary>
        public void RefreshView()
        {
            var view = _currentView as PulseBaseView;
            if (view != null)
            {
                view.RefreshView(false);
            }
        }

        /// <summary>Shows the help of the current view, when it has any.</summary>
        public void ShowHelp()
        {
            var view = _currentView as PulseBaseView;
            if (view != null)
            {
                view.ShowHelp();
            }
        }

        /// <summary>
        /// Logs the account in: it becomes the current user and the last login account.
        /// </summary>
        /// <param name="emailAddress">The account's e-mail address.</param>
        /// <param name="isAutoLogIn">True when the host logs in by itself, false when the user asked to.</param>
        public void LogIn(string emailAddress, bool isAutoLogIn)
        {
            var user = PulseModel.Default.GetPulseUser(emailAddress);
            if (user == null)
            {
                throw new ArgumentException("No Newsfeed account has the email address " + emailAddress + ".", "emailAddress");
            }

            PulseModel.Default.CurrentUser = user;
            _lastLoginAccount = emailAddress;

            var handler = LoggedIn;
            if (handler != null)
            {
                handler(this, new PulseLogInEventArgs(emailAddress, isAutoLogIn));
            }
        }

        internal void SignalMoreInfoRequested()
        {
            var handler = MoreInfoRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void SignalApplicationActionRequested(int applicationId, int instanceId, string action, string argument)
        {
            var handler = ApplicationActionRequested;
            if (handler != null)
            {
                handler(this, new ApplicationActionEventArgs(applicationId, instanceId, action, argument));
            }
        }
    }
}

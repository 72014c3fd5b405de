/*
 * Shows the Newsfeed welcome panel in one of two modes and, in log-in mode, signs the last-used
 * account in on a background thread. Initialize picks the mode from whether a user is signed in
 * and a last account is known, and the action button checks the same test again when clicked.
 * LogIn validates the address and starts SignIn. Its worker checks the platform connection, the
 * Newsfeed account and the application user in turn. The completion handler, on the UI thread,
 * turns that outcome into a message, a view change or a controller log-in.
 */
using System;
using System.Net.Mail;
using System.Windows.Forms;

using Melretro.Newsfeed.Plugins.UI.Dialogs;
using Melretro.Newsfeed.Plugins.UI.Objects;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Plugins.UI.Views
{
    internal partial class ActivityFeedActionRequiredView : UserControl
    {
        /// <summary>
        /// Outcome passed from the worker to the completion handler through the event's Result.
        /// </summary>
        private enum SignInResult
        {
            Success,
            TestConnectionFailed,
            NoPulseAccount,
            NoApplicationUser,
            PulseAccountDisabled
        }

        /// <summary>
        /// Address saved by Initialize; it is validated before sign-in and handed to the controller
        /// on success.
        /// </summary>
        private string _lastLoginAccount;
        /// <summary>
        /// Created lazily by SignIn and replaced whenever it is still busy, so a newer sign-in
        /// never waits on an older one.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _signInWorker;

        public ActivityFeedActionRequiredView()
        {
            InitializeComponent();

            _actionButton.DrawFilter = new HideFocusRectangleDrawFilter();
        }

        public void Initialize(string lastLoginAccount)
        {
            _lastLoginAccount = lastLoginAccount;

            // Log-in mode needs both no signed-in user and a non-empty last account; any other
            // combination shows the not-configured text and links with the button hidden.
            if (PulseModel.Default.CurrentUser == null && !String.IsNullOrEmpty(_lastLoginAccount))
            {
                _actionButton.Text = "Log In";
                _actionButton.Appearance.ImageBackground = Melretro.Newsfeed.Plugins.Properties.Resources.GreenButtonBackground;
                _actionButton.Visible = true;
                _lastLoginLabel.Text = lastLoginAccount;
                _lastLoginLabel.Visible = true;
                _newsfeedNotConfiguredText.Visible = false;
                _newsfeedInstallLink.Visible = false;
                _newsfeedRequirementsLink.Visible = false;
            }
            else
            {
                _actionButton.Text = "Learn More";
                _actionButton.Appearance.ImageBackground = Melretro.Newsfeed.Plugins.Properties.Resources.BlueButtonBackground;
                _actionButton.Visible = false;
                _lastLoginLabel.Visible = false;
                _newsfeedNotConfiguredText.Visible = true;
                _newsfeedInstallLink.Visible = true;
                _newsfeedRequirementsLink.Visible = true;
            }
        }

        private void _actionButton_Click(object sender, EventArgs e)
        {
            // Evaluated at click time, so a user who signed in since Initialize gets the more-info
            // request instead of a second log-in.
            if (PulseModel.Default.CurrentUser == null && !String.IsNullOrEmpty(_lastLoginAccount))
            {
                LogIn();
            }
            else
            {
                PulseController.Default.SignalMoreInfoRequested();
            }
        }

        private void LogIn()
        {
            // Cancellation only marks the running sign-in; its work still finishes, and its result
            // is discarded as cancelled.
            if (_signInWorker != null && _signInWorker.IsBusy)
            {
                _signInWorker.CancelAsync();
            }

            if (!IsValidEmailAddress(_lastLoginAccount))
            {
                ApplicationMessageBox.ShowInfo(this, "The specified email address is invalid. Please provide a valid email address.");
                return;
            }

            SignIn(_lastLoginAccount);
        }
        
        private bool IsValidEmailAddress(string emailAddress)
        {
            if (String.IsNullOrEmpty(emailAddress))
            {
                return false;
            }

            try
            {
                new MailAddress(emailAddress);
                return true;
            }
            catch (FormatException) { }

            return false;
        }

        private void SignIn(string emailAddress)
        {
            // A busy worker cannot be started again, since RunWorkerAsync would throw, so a fresh
            // worker with its own handlers takes over; an idle one is reused.
            if (_signInWorker == null || _signInWorker.IsBusy)
            {
                _signInWorker = new System.ComponentModel.BackgroundWorker()
                {
                    WorkerSupportsCancellation = true
                };
                _signInWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(_signInWorker_DoWork);
                _signInWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_signInWorker_RunWorkerCompleted);
            }
            _signInWorker.RunWorkerAsync(emailAddress);
        }

        private void _signInWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string email = e.Argument as string;

            string reason;
            if (!PulseModel.Default.TestPulsePlatformConnection(out reason))
            {
                e.Result = SignInResult.TestConnectionFailed;
                // Set on this early return too, so a cancelled sign-in never switches the view.
                e.Cancel = ((System.ComponentModel.BackgroundWorker)sender).CancellationPending;
                return;
            }

            User user = PulseModel.Default.GetPulseUser(email);
            if (user == null)
            {
                e.Result = SignInResult.NoPulseAccount;
            }
            else if (user.IsDisabled)
            {
                e.Result = SignInResult.PulseAccountDisabled;
            }
            else
            {
                User applicationUser = PulseModel.Default.GetApplicationUser(email);
                e.Result = applicationUser == null ? SignInResult.NoApplicationUser : SignInResult.Success;
            }
            // A newer Log In cancels this sign-in, so its outcome is reported as cancelled and not shown.
            e.Cancel = ((System.ComponentModel.BackgroundWorker)sender).CancellationPending;
        }

        private void _signInWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Checked first because reading Result on a cancelled run throws.
            if (e.Cancelled)
            {
                return;
            }
            // An exception from DoWork arrives as Error, and reading Result would rethrow it, so
            // the switch runs only when there is no error.
            if (e.Error == null)
            {
                switch ((SignInResult)e.Result)
                {
                    case SignInResult.TestConnectionFailed:
                        PulseController.Default.ShowView(PulseViewType.PulseUnavailable);
                        break;
                    case SignInResult.NoPulseAccount:
                        ApplicationMessageBox.ShowInfo(this, "A Newsfeed account could not be found for the specified email address. Please make sure the email address is correct or sign up for the Newsfeed to get started.");
                        break;
                    case SignInResult.PulseAccountDisabled:
                        ApplicationMessageBox.ShowInfo(this, "The specified Newsfeed account has been disabled. Please contact the Newsfeed Administrator for further assistance.");
                        break;
                    case SignInResult.NoApplicationUser:
                        ApplicationMessageBox.ShowInfo(this, "The specified Newsfeed account has not been linked to this application.");
                        break;
                    case SignInResult.Success:
                        // Only this outcome logs in, again using the saved address rather than the
                        // worker's argument.
                        PulseController.Default.LogIn(_lastLoginAccount, false);
                        break;
                }
            }
            else
            {
                ApplicationMessageBox.ShowError(this, "An error occurred while signing in to the Newsfeed.", e.Error);
            }
        }

        private void _newsfeedRequirementsLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Asks the controller to show a help topic; the requirements and install links differ
            // only in the topic name.
            PulseController.Default.SignalApplicationActionRequested(0, 0, "ShowHelp", "SQLdm Mobile Requirements.htm");
        }

        private void _newsfeedInstallLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            PulseController.Default.SignalApplicationActionRequested(0, 0, "ShowHelp", "Install SQLdm Mobile.htm");
        }
    }
}

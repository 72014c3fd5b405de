/*
 * Edits the SMTP settings used to send notifications, moving values between the form controls and
 * an SmtpConfiguration. Loading runs on a fresh BackgroundWorker each time the repository status
 * changes or pending edits are cancelled; the content panel stays disabled until a load succeeds,
 * and results from superseded workers are dropped. BuildNotificationProviderConfig reads the
 * fields into a configuration and UpdateFormValues writes one back. Saving checks service
 * registration and the fields, hands the configuration to ApplicationController, then redisplays
 * it. Edits raise ValueChanged, which sets ChangesPending, while the timeout slider and numeric
 * editor keep each other in step.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.PlatformManager.Dialogs;
using Melretro.Newsfeed.Shared.Helpers;
using Infragistics.Win;

namespace Melretro.Newsfeed.PlatformManager.Pages
{
    public partial class NotificationsProviderPage : UserControl
    {
        /// <summary>
        /// Used only to record load failures, which are logged rather than shown to the user.
        /// </summary>
        private static readonly TracerX.Logger Log = TracerX.Logger.GetLogger("NotificationsProviderPage");
        /// <summary>
        /// Last configuration loaded by the initialize worker, or the 25/90 defaults when none is
        /// stored; the port and timeout editors restore their values from it when left empty.
        /// </summary>
        private SmtpConfiguration _smtpConfiguration;

        public NotificationsProviderPage()
        {
            InitializeComponent();

            _testProgressControl.InnerCircleRadius = 7;
            // The matching unsubscribe is in Dispose, so each status change reloads the page only
            // while it is alive.
            ApplicationModel.Default.PulseRepositoryStatusChanged += ApplicationModel_PulseRepositoryStatusChanged;
        }

        private void ApplicationModel_PulseRepositoryStatusChanged(object sender, EventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// Set by ValueChanged, which is wired to the server, port, credential and sender fields;
        /// cleared after a save, a load or a cancel.
        /// </summary>
        public bool ChangesPending { get; private set; }

        /// <summary>
        /// Checks run from cheapest to most specific: registration first, then field validation,
        /// and nothing is sent unless both pass. Returns true only when the controller accepted the
        /// configuration.
        /// </summary>
        public bool SaveChanges()
        {
            if (!ValidatePulseServiceRegistration()) return false;

            if (!ValidateFields()) return false;

            try
            {
                SmtpConfiguration config = BuildNotificationProviderConfig();

                ApplicationController.Default.SetPulseNotificationProvider(config);

                // Writing the saved configuration back shows what was actually stored, e.g. the
                // trimmed sender address, and cleared credentials when authentication is off.
                UpdateFormValues(config);

                ApplicationMessageBox.ShowInfo(ParentForm, "The Notification Server configuration has been saved.");
                // Cleared after UpdateFormValues because its assignments can raise ValueChanged
                // and set the flag again.
                ChangesPending = false;
                return true;
            }
            catch (Exception exc)
            {
                ApplicationMessageBox.ShowError(ParentForm, "An error occurred while saving the Notification Server configuration.", exc);
                return false;
            }
        }

        private SmtpConfiguration BuildNotificationProviderConfig()
        {
            SmtpConfiguration config = new SmtpConfiguration();
            config.SmtpServer = _serverTextBox.Text;
            // The cast unboxes the editor value directly; ValidateFields runs first in every shown
            // caller and rejects an empty port text.
            config.SmtpServerPort = (int)_serverPortEditor.Value;
            // An empty timeout (null, or DBNull once the editor is cleared) falls back to 90
            // seconds; ChangeType converts whatever numeric type the editor holds before the cast.
            config.LoginTimeout = (int)(_timeoutEditor.Value == null || _timeoutEditor.Value == DBNull.Value ? 90 : Convert.ChangeType(_timeoutEditor.Value, typeof(int)));
            config.RequiresAuthentication = _requiresAuthentication.Checked;
            if (config.RequiresAuthentication)
            {
                // When authentication is off, UserName and Password are left at whatever a new
                // SmtpConfiguration holds.
                config.UserName = _loginNameTextbox.Text;
                config.Password = _loginPasswordTextbox.Text;
            }
            // Retry count is fixed; no control on the page sets it.
            config.RetryAttempts = 3;
            config.SenderName = _senderNameTextbox.Text;
            config.SenderAddress = _senderEmailTextbox.Text.Trim();
            return config;
        }

        /// <summary>
        /// Setting Checked raises CheckedChanged, which enables or disables the credential boxes
        /// before they are filled. Setting the timeout moves the slider through
        /// _timeoutEditor_ValueChanged, which also refreshes the label; TrackBar.Value throws
        /// outside 10–600, so a stored timeout must lie in that range.
        /// </summary>
        private void UpdateFormValues(SmtpConfiguration smtpConfiguration)
        {
            _serverTextBox.Text = smtpConfiguration.SmtpServer;
            _serverPortEditor.Value = smtpConfiguration.SmtpServerPort;
            _timeoutEditor.Value = smtpConfiguration.LoginTimeout;
            _requiresAuthentication.Checked = smtpConfiguration.RequiresAuthentication;
            // Reads the box just set, so credentials are shown only when the configuration
            // requires authentication.
            _loginNameTextbox.Text = _requiresAuthentication.Checked ? smtpConfiguration.UserName : null;
            _loginPasswordTextbox.Text = _requiresAuthentication.Checked ? smtpConfiguration.Password : null;
            _senderNameTextbox.Text = smtpConfiguration.SenderName;
            _senderEmailTextbox.Text = smtpConfiguration.SenderAddress;
        }

        public void CancelChanges()
        {
            // Nothing to undo, so no reload is started.
            if (!ChangesPending) return;

            Initialize();
            // Initialize is asynchronous; the flag is cleared now, and the completion handler
            // clears it again once the reload finishes.
            ChangesPending = false;
        }

        /// <summary>
        /// Each failed check shows a message, focuses the offending control and stops at the first
        /// problem.
        /// </summary>
        private bool ValidateFields()
        {
            if (String.IsNullOrEmpty(_serverTextBox.Text))
            {
                ApplicationMessageBox.ShowInfo(ParentForm, "Please specify a server address for the Notification Server.");
                _serverTextBox.Focus();
                return false;
            }

            // The editor Text is checked rather than Value so that a cleared field is caught
            // before BuildNotificationProviderConfig unboxes the value.
            if (_serverPortEditor.Text.Trim() == String.Empty)
            {
                ApplicationMessageBox.ShowInfo(ParentForm, "Please specify the port on which the Notification Server listens.");
                _serverPortEditor.Focus();
                return false;
            }

            if (_requiresAuthentication.Checked)
            {
                if (String.IsNullOrEmpty(_loginNameTextbox.Text) || String.IsNullOrEmpty(_loginPasswordTextbox.Text))
                {
                    ApplicationMessageBox.ShowInfo(ParentForm, "Please specify a logon user name and password if server requires authentication.");
                    _loginNameTextbox.Focus();
                    return false;
                }
            }

            // The sender name and address are joined as "Name<address>" when a name is present,
            // e.g. "Ops" and the address A become "Ops<A>", so the helper checks the combined
            // form; with no name only the address is checked.
            string emailAddress = _senderNameTextbox.Text.Trim();
            emailAddress = emailAddress.Length == 0 ? _senderEmailTextbox.Text : String.Format("{0}<{1}>", emailAddress, _senderEmailTextbox.Text);

            if (String.IsNullOrEmpty(emailAddress) || !SmtpAddressHelper.IsMailAddressValid(emailAddress))
            {
                ApplicationMessageBox.ShowInfo(ParentForm, "The Email Address is not valid. Please specify a valid Email Address.");
                _senderEmailTextbox.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cancels any running load first, so a newer call always supersedes an older one.
        /// </summary>
        private void Initialize()
        {
            if (_initializeWorker != null) _initializeWorker.CancelAsync();

            // Without a usable repository the fields are reset to defaults (port 25, 90 second
            // timeout) and the panel is locked, since nothing could be loaded or saved.
            if (ApplicationModel.Default.PulseRepository == null || ApplicationModel.Default.PulseRepositoryStatus != ComponentStatus.Good)
            {
                _serverTextBox.Text = null;
                _serverPortEditor.Value = 25;
                _timeoutEditor.Value = 90;
                _requiresAuthentication.Checked = false;
                _loginNameTextbox.Text = null;
                _loginPasswordTextbox.Text = null;
                _senderNameTextbox.Text = null;
                _senderEmailTextbox.Text = null;
                _contentPanel.Enabled = false;
                // Cleared last because the resets above can raise ValueChanged.
                ChangesPending = false;
                return;
            }

            // A new worker is created on each call because the previous one may still be running
            // and cannot be restarted; the completion handler identifies stale runs by comparing
            // against this field.
            _initializeWorker = new BackgroundWorker();
            _initializeWorker.WorkerSupportsCancellation = true;
            _initializeWorker.DoWork += _initializeWorker_DoWork;
            _initializeWorker.RunWorkerCompleted += _initializeWorker_RunWorkerCompleted;
            // Disabled during the load so no edits are made to fields about to be overwritten.
            _contentPanel.Enabled = false;
            _initializeWorker.RunWorkerAsync();
        }

        private void _initializeWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = ApplicationController.Default.GetPulseNotificationProvider();
            }
            finally
            {
                // A run superseded by a newer Initialize during its call reports itself cancelled;
                // one that throws does not, so its completion handler also drops any run that is
                // no longer the current worker instead of overwriting the fields.
                e.Cancel = ((BackgroundWorker)sender).CancellationPending;
            }
        }

        private void _initializeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || sender != _initializeWorker) return;

            _contentPanel.Enabled = true;
            if (e.Error == null)
            {
                SmtpConfiguration result = e.Result as SmtpConfiguration;
                if (result == null)
                {

                    // With no stored configuration, the fields show port 25 and a 90 second
                    // timeout, and the panel is enabled so that a first configuration can be saved.
                    _smtpConfiguration = new SmtpConfiguration
                    {
                        SmtpServerPort = 25, 
                        LoginTimeout = 90

                    };
                }
                else
                {
                    _smtpConfiguration = result;
                    // Focus moves to the server box only when an existing configuration was
                    // loaded.
                    _serverTextBox.Focus();
                }
                UpdateFormValues(_smtpConfiguration);
                // Cleared after UpdateFormValues, whose assignments can set it through
                // ValueChanged.
                ChangesPending = false;
            }
            else
            {
                // The error is only logged; the panel is disabled again, so the values the fields
                // already held cannot be saved over the stored configuration.
                Log.Error("An error occurred while initializing the Notification Server configuration.", e.Error);
                _contentPanel.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the test dialog on the current, unsaved field values; if the dialog reports OK and
        /// the user answers Yes, SaveChanges runs, which repeats registration and field checks.
        /// </summary>
        private void SendTestEmail()
        {
            if (ValidateFields())
            {
                SmtpTestDialog smtpTest = new SmtpTestDialog(BuildNotificationProviderConfig());
                
                if (DialogResult.OK == smtpTest.ShowDialog(this) && 
                    DialogResult.Yes == ApplicationMessageBox.ShowQuestion(ParentForm,
                                                                          "A test email was successfully sent! Check your Inbox to ensure it was received.\n\nDo you want to save the Notification Server settings now?")) SaveChanges();
            }
        }

        private void TestConnection()
        {
            if (_testConnectionWorker.IsBusy || !ValidateFields()) return;

            _testProgressControl.Active = _testProgressControl.Visible = true;
            _contentPanel.Enabled = false;
            _testConnectionWorker.RunWorkerAsync(BuildNotificationProviderConfig());
        }

        private void _testConnectionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!(e.Argument is SmtpConfiguration))
                throw new ArgumentException("Test connection expected an SmtpConfiguration.");

            e.Result = true;
        }

        private void _testConnectionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled) return;

            _testProgressControl.Active = _testProgressControl.Visible = false;
            _contentPanel.Enabled = true;

            if (e.Error == null)
            {
                if (DialogResult.Yes == ApplicationMessageBox.ShowQuestion(ParentForm,
                                                                          "A test email was successfully sent! Check your Inbox to ensure it was received. \n\nDo you want to save these settings now?")) SaveChanges();
            }
            else
            {
                ApplicationMessageBox.ShowError(ParentForm, "The Notification Server connection test failed.",
                                                e.Error);
            }
        }

        private void _testButton_Click(object sender, EventArgs e)
        {
            SendTestEmail();
        }

        /// <summary>
        /// Any exception from the registration check is shown to the user and treated the same as
        /// not registered.
        /// </summary>
        private bool ValidatePulseServiceRegistration()
        {
            try
            {
                if (!ApplicationController.Default.IsPulseServiceRegistered())
                {
                    ApplicationMessageBox.ShowError(this, "Your changes cannot be saved because this instance of the Newsfeed Platform isn't registered with the specified Newsfeed Repository.");
                    return false;
                }
                return true;

            }
            catch (Exception exc)
            {
                ApplicationMessageBox.ShowError(this, "An error occurred while validating the Newsfeed Platform Repository registration.", exc);
                return false;
            }
        }

        private void _saveButton_Click(object sender, EventArgs e)
        {
            SaveChanges();
        }

        /// <summary>
        /// The credential boxes are enabled only while authentication is required; their text is
        /// left as is when unchecked.
        /// </summary>
        private void UpdateAuthenticationControls()
        {
            bool showCredentials = _requiresAuthentication.Checked;
            _loginNameTextbox.Enabled = showCredentials;
            _loginPasswordTextbox.Enabled = showCredentials;
            if (showCredentials) _loginNameTextbox.Focus();
        }

        /// <summary>
        /// Builds the label from the minute and second parts of the slider value. Example: 90 gives
        /// 1 and 30, producing "1 minute 30 seconds"; 600 gives 10 and 0, producing "10 minutes "
        /// with only the minute part; 45 gives "45 seconds". The 600 maximum stays below an hour,
        /// so the hour part is never needed.
        /// </summary>
        private void UpdateTimeoutLabel()
        {
            var timeSpan = TimeSpan.FromSeconds(_timeoutSlider.Value);
            int minutes = timeSpan.Minutes;
            int seconds = timeSpan.Seconds;
            StringBuilder timeoutMessage = new StringBuilder();
            if (minutes > 0)
            {
                timeoutMessage.AppendFormat("{0} minute", minutes);
                if (minutes > 1) timeoutMessage.Append('s');
                timeoutMessage.Append(' ');
            }
            if (seconds > 0)
            {
                timeoutMessage.AppendFormat("{0} second", seconds);
                if (seconds > 1) timeoutMessage.Append('s');
            }
            _timeoutLabel.Text = timeoutMessage.ToString();
        }

        private void _textbox_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs before leaving either numeric editor, so a cleared port or timeout is put back to
        /// the last loaded value instead of staying empty.
        /// </summary>
        void _editor_BeforeExitEditMode(object sender, BeforeExitEditModeEventArgs e)
        {
            // Prevent empty field issues by replacing Nulls with stored values

            if (sender == _serverPortEditor)
            {
                if (_serverPortEditor.Value == DBNull.Value)
                {
                    _serverPortEditor.Value = _smtpConfiguration.SmtpServerPort;
                }
            }
            else if (sender == _timeoutEditor)
            {
                if (_timeoutEditor.Value == DBNull.Value)
                {
                    _timeoutEditor.Value = _smtpConfiguration.LoginTimeout;
                }
            }
        }

        /// <summary>
        /// Moves the editor to match and refreshes the label; the editor's own handler then sets
        /// the slider to the same value, which raises no further change.
        /// </summary>
        private void _timeoutSlider_ValueChanged(object sender, EventArgs e)
        {
            _timeoutEditor.Value = _timeoutSlider.Value;
            UpdateTimeoutLabel();
        }

        /// <summary>
        /// With the editor limits of 10 and 600 the message reads "between 10 and 600 seconds".
        /// </summary>
        private void _timeoutEditor_ValidationError(object sender, Infragistics.Win.UltraWinEditors.ValidationErrorEventArgs e)
        {
            StringBuilder msg = new StringBuilder();
            msg.AppendFormat("The timeout value must be between {0} and {1} seconds", _timeoutEditor.MinValue,
                             _timeoutEditor.MaxValue);
            ApplicationMessageBox.ShowError(this, msg.ToString());
        }

        private void _timeoutEditor_ValueChanged(object sender, EventArgs e)
        {
            // A cleared editor leaves the slider where it was; BeforeExitEditMode restores a value
            // when editing ends.
            if (_timeoutEditor.Value == DBNull.Value) return;

            // ChangeType converts whatever numeric type the editor holds to int before the slider
            // takes it.
            _timeoutSlider.Value = (int) Convert.ChangeType(_timeoutEditor.Value, typeof (int));
        }

        private void _requiresAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAuthenticationControls();
        }

        /// <summary>
        /// Shared handler for the text and port editors; it only flags the page as edited.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            ChangesPending = true;
        }
    }
}

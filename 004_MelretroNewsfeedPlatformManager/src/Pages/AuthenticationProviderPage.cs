/*
 * Provides a settings page where the user edits the host and port of an authentication provider
 * endpoint, tests the connection and saves it, with all remote calls run on background workers.
 * When the application model reports a repository status change, the page reloads the stored
 * endpoint into the fields. A save always runs the connection test first, and the test's
 * completion handler then starts the save worker. The fields _saving and _saveUri carry the save
 * across that hand-off, and clearing _saveUri makes the save worker stop without writing anything.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Net.Sockets;
using System.Windows.Forms;

using Melretro.Newsfeed.Core;
using Melretro.Newsfeed.Core.Configuration;
using Melretro.Newsfeed.PlatformManager.Dialogs;

namespace Melretro.Newsfeed.PlatformManager.Pages
{
    public class AuthenticationProviderPage : UserControl
    {
        private static readonly TracerX.Logger Log = TracerX.Logger.GetLogger("AuthenticationProviderPage");

        /// <summary>
        /// Prompt shown after a successful test that was not part of a save; answering Yes starts a
        /// save.
        /// </summary>
        private const string _msg_testSuccessful = "The Authentication Provider connection test was successful!\n\nDo you want to save these settings now?";
        /// <summary>
        /// Format arguments are the entered machine name ({0}) and the machine name that the test
        /// reported ({1}).
        /// </summary>
        private const string _msg_testSQLdmConfigWrong = "Although the SQLdm Mobile & Newsfeed Service successfully contacted SQLdm on {0}, SQLdm is currently configured to use the SQLdm Mobile & Newsfeed Service installed on {1}.";
        /// <summary>
        /// Format arguments are the entered machine ({0}), the reported machine ({1}) and this
        /// computer's name ({2}); answering No to this prompt aborts the save.
        /// </summary>
        private const string _msg_saveSQLdmConfigWrong = "The SQLdm installation hosted on {0} is currently configured to use the Melretro Newsfeed installation on {1}. Your change will cause the SQLdm installation on {0} to use the SQLdm Mobile & Newsfeed Service on {2} instead.\n\nDo you want to save these settings anyway?";
        /// <summary>
        /// Format arguments are the entered machine name and the port editor's value.
        /// </summary>
        private const string _msg_hostNotFound = "The {0} computer cannot be found. To fix this issue:\n\n     •  Verify that this computer is online\n     •  Ensure this computer is configured to accept remote connections\n     •  Check your firewall settings and confirm that port {1} is open";
        private const string _msg_SQLdmNotFound = "Although the SQLdm Mobile & Newsfeed Service successfully contacted {0}, it either does not host a supported SQLdm installation or the SQLdm Management Service did not answer. To fix this issue:\n\n     •  Determine whether you need to install or upgrade to SQLdm 7.0 or later\n     •  Choose a different computer that already hosts a SQLdm 7.0 or later installation\n     •  Confirm that the SQLdm Management Service is running\n     •  Verify that port {1} is being used by the SQLdm Management Service";

        /// <summary>
        /// True from SaveChanges until the save worker completes; the test-completion handler reads
        /// it to decide whether to prompt the user or continue the save.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// Endpoint that the save worker will write. Any failed test or declined prompt sets it to
        /// null, and a null argument makes the save worker cancel itself.
        /// </summary>
        private Uri _saveUri;

        // constructor
        public AuthenticationProviderPage()
        {
            InitializeComponent();

            // Overrides the radius of 5 set in InitializeComponent, so this line must stay after
            // that call.
            _testProgressControl.InnerCircleRadius = 7;
            // The constructor does not load any data; the fields are first filled when this event
            // fires.
            ApplicationModel.Default.PulseRepositoryStatusChanged += ApplicationModel_PulseRepositoryStatusChanged;
        }

        private void ApplicationModel_PulseRepositoryStatusChanged(object sender, EventArgs e)
        {
            Initialize();
        }

        #region Properties

        /// <summary>
        /// Set by every edit through ValueChanged and cleared after a load or a successful save.
        /// </summary>
        public bool ChangesPending { get; private set; }

        #endregion

        #region Methods

        public void SaveChanges()
        {
            // Registration is checked before the fields, so an unregistered instance shows that
            // error even when the fields are invalid.
            if(!ValidatePulseServiceRegistration())
            {
                return;
            }

            if(!ValidateFields())
            {
                return;
            }

            _testProgressControl.Active = _testProgressControl.Visible = true;
            // With the buttons and the panel disabled, no second click can call RunWorkerAsync on
            // a worker that is still busy.
            _testButton.Enabled = _saveButton.Enabled = false;
            _contentPanel.Enabled = false;

            _saving = true;
            _saveUri = BuildAuthenticationProviderConfig();
            // A save goes through the test worker first; its completion handler sees _saving and
            // then starts the save worker with _saveUri.
            _testConnectionWorker.RunWorkerAsync(_saveUri);
        }

        private void InitializeSaveWorker()
        {
            // Each save gets a fresh worker wired to the save handlers, replacing the instance
            // that InitializeComponent created without handlers.
            _saveWorker = new BackgroundWorker();
            _saveWorker.WorkerSupportsCancellation = true;
            _saveWorker.DoWork += _saveWorker_DoWork;
            _saveWorker.RunWorkerCompleted += _saveWorker_RunWorkerCompleted;
        }

        private Uri BuildAuthenticationProviderConfig()
        {
            // The trimmed machine text and the port value are the format arguments; the Uri
            // constructor throws if the resulting text is not a valid URI, and ValidateFields
            // relies on that.
            return new Uri(string.Format(Properties.Resources.AuthenticationProviderUri, _machineTextBox.Text.Trim(), _portEditor.Value));
        }

        public void CancelChanges()
        {
            // With no edits there is nothing to revert, so this skips a pointless reload from the
            // server.
            if(!ChangesPending)
            {
                return;
            }

            Initialize();
            // Initialize loads asynchronously, so the flag is cleared here at once and cleared
            // again when the load completes.
            ChangesPending = false;
        }

        private bool ValidateFields()
        {
            var machineName = _machineTextBox.Text.Trim();
            // A value such as "my host" fails here because of the space, before any Uri is built.
            if(machineName == string.Empty || machineName.Contains(" "))
            {
                ApplicationMessageBox.ShowInfo(this.ParentForm, "Please specify a valid machine name or IP for the Authentication Provider.");
                _machineTextBox.Focus();
                return false;
            }

            if(_portEditor.Text.Trim() == string.Empty)
            {
                ApplicationMessageBox.ShowInfo(this.ParentForm, "Please specify the port on which the Authentication Provider listens.");
                _portEditor.Focus();
                return false;
            }

            try
            {
                // The Uri is built only to see whether it throws; any exception is reported as a
                // bad machine name.
                BuildAuthenticationProviderConfig();
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                ApplicationMessageBox.ShowInfo(this.ParentForm, "Please specify a valid machine name or IP for the Authentication Provider.");
                _machineTextBox.Focus();
                return false;
            }

            return true;
        }

        private void Initialize()
        {
            // Cancelling marks the earlier run as cancelled, so its late result cannot overwrite
            // the fields after this call.
            if(_initializeWorker != null)
            {
                _initializeWorker.CancelAsync();
            }

            if(ApplicationModel.Default.PulseRepository == null || ApplicationModel.Default.PulseRepositoryStatus != Melretro.Newsfeed.Core.DataModel.ComponentStatus.Good)
            {
                // Setting the fields raises ValueChanged, which sets ChangesPending, so the flag
                // is cleared after the fields are emptied.
                _machineTextBox.Text = null;
                _portEditor.Value = null;
                _contentPanel.Enabled = false;
                ChangesPending = false;
                return;
            }

            // A new worker is created on each call, so the completion handler can tell the current
            // run from older ones by comparing the sender.
            _initializeWorker = new BackgroundWorker();
            _initializeWorker.WorkerSupportsCancellation = true;
            _initializeWorker.DoWork += _initializeWorker_DoWork;
            _initializeWorker.RunWorkerCompleted += _initializeWorker_RunWorkerCompleted;

            _contentPanel.Enabled = false;
            _initializeWorker.RunWorkerAsync();
        }

        private void _initializeWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = ApplicationController.Default.GetPulseAuthenticationProvider();
            }
            finally
            {
                // Reports cancellation when a later Initialize call requested it, even though the
                // call has already finished. A call that throws reports its error instead, so the
                // completion handler also drops any run that is no longer the current worker.
                e.Cancel = ((BackgroundWorker)sender).CancellationPending;
            }
        }

        private void _initializeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Results from cancelled runs and from replaced workers are dropped.
            if(e.Cancelled || sender != _initializeWorker)
            {
                return;
            }

            _contentPanel.Enabled = true;

            if(e.Error == null)
            {
                var uri = e.Result as Uri;

                if(uri != null)
                {
                    _machineTextBox.Text = uri.Host;
                    _portEditor.Value = uri.Port;
                }
                else
                {
                    _machineTextBox.Text = null;
                    // With no stored endpoint, the fields fall back to an empty machine name and
                    // port 5166.
                    _portEditor.Value = 5166;
                }

                // The loaded value, null included, is pushed into the application model so other
                // parts read the same endpoint.
                ApplicationModel.Default.SetPulseAuthenticationProvider(uri);
                _machineTextBox.Focus();
                // This must follow the field assignments above, because those assignments raise
                // ValueChanged and set the flag to true.
                ChangesPending = false;
            }
            else
            {
                Log.Error("An error occurred while initializing the Authentication Provider configuration.", e.Error);
                // The panel is disabled again, so the values the fields already held cannot be saved
                // over the stored configuration.
                _contentPanel.Enabled = false;
            }
        }

        /// <summary>
        /// Returns false, after showing an error, both when the instance is not registered and when
        /// the check itself throws.
        /// </summary>
        private bool ValidatePulseServiceRegistration()
        {
            try
            {
                if(!ApplicationController.Default.IsPulseServiceRegistered())
                {
                    ApplicationMessageBox.ShowError(this, "Your changes cannot be saved because this instance of the Newsfeed Platform isn't registered with the specified Newsfeed Repository.");
                    return false;
                }

                return true;
            }
            catch(Exception ex)
            {
                ApplicationMessageBox.ShowError(this, "An error occurred while validating the Newsfeed Platform Repository registration.", ex);
                return false;
            }
        }

        #endregion

        #region Event Handlers

        private void _saveButton_Click(object sender, EventArgs e)
        {
            SaveChanges();
        }

        /// <summary>
        /// Both editors are wired to this handler, so any edit, including one made by code, marks
        /// the page as changed.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            ChangesPending = true;
        }

        private void _testButton_Click(object sender, EventArgs e)
        {
            TestConnection();
        }

        private void TestConnection()
        {
            // A test is ignored while another one is running or while the fields are invalid.
            if(_testConnectionWorker.IsBusy || !ValidateFields())
            {
                return;
            }

            _testProgressControl.Active = _testProgressControl.Visible = true;
            _contentPanel.Enabled = false;

            _testConnectionWorker.RunWorkerAsync(BuildAuthenticationProviderConfig());
        }

        private void _testConnectionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Rejecting a missing or wrong argument makes the failure appear as e.Error in the
            // completion handler.
            if(!(e.Argument is Uri))
            {
                throw new ArgumentException("Test connection expected a Uri.");
            }

            // Any exception from the test leaves e.Result unset and reaches the completion handler
            // as e.Error; the config lookup runs only after a successful test.
            ApplicationController.Default.TestPulseAuthenticationProvider(e.Argument as Uri);
            e.Result = ApplicationController.Default.GetPulseAuthenticationProviderConfig(e.Argument as Uri);
        }

        private void _testConnectionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(e.Cancelled)
            {
                return;
            }

            _testProgressControl.Active = _testProgressControl.Visible = false;
            // During a save the panel stays disabled until the save worker completes, so no edit
            // is made that the save would not write.
            _contentPanel.Enabled = !_saving;

            if(e.Error == null)
            {
                // A null result, or a machine name equal to this computer's name ignoring case,
                // counts as a match; for example "HOST1" matches a local name of "host1".
                if(e.Result == null || ((string)e.Result).Equals(Environment.MachineName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if(!_saving && DialogResult.Yes == ApplicationMessageBox.ShowQuestion(this.ParentForm, _msg_testSuccessful))
                    {
                        SaveChanges();
                        // Returning here matters: SaveChanges has just set _saving and started a
                        // new test run, so falling through would start the save worker right away.
                        return;
                    }
                }
                else
                {
                    if(_saving)
                    {
                        if(DialogResult.Yes != ApplicationMessageBox.ShowQuestion(this.ParentForm, String.Format(_msg_saveSQLdmConfigWrong, _machineTextBox.Text.Trim(), e.Result, Environment.MachineName)))
                        {
                            // Declining the prompt nulls the Uri, so the save worker cancels and
                            // the page only restores its controls.
                            _saveUri = null;
                        }
                    }
                    else
                    {
                        ApplicationMessageBox.ShowWarning(this.ParentForm, String.Format(_msg_testSQLdmConfigWrong, _machineTextBox.Text.Trim(), e.Result));
                    }
                }
            }
            else
            {
                var isExceptionHandled = false;

                if(e.Error is System.Runtime.Remoting.RemotingException)
                {
                    var remoteSqlDmNotFoundException = e.Error as System.Runtime.Remoting.RemotingException;

                    // Only this exact message, compared ignoring case, is treated as a missing
                    // service; other remoting errors fall through to the generic message below.
                    if (String.Compare(remoteSqlDmNotFoundException.Message, "Requested Service not found", true, CultureInfo.InvariantCulture) == 0)
                    {
                        ApplicationMessageBox.ShowError(this.ParentForm, String.Format(_msg_SQLdmNotFound, _machineTextBox.Text.Trim(), _portEditor.Value));
                        isExceptionHandled = true;
                        _saveUri = null;
                    }
                }

                // ConnectionRefused gets the same service-not-found message as the remoting case;
                // HostNotFound gets the host message. Every other socket error code falls through.
                if (e.Error is SocketException)
                {
                    var socketException = e.Error as SocketException;
                    if (socketException.ErrorCode == (int)SocketError.ConnectionRefused)
                    {
                        ApplicationMessageBox.ShowError(this.ParentForm,
                            string.Format(_msg_SQLdmNotFound,
                                _machineTextBox.Text.Trim(), _portEditor.Value));
                        isExceptionHandled = true;
                        _saveUri = null;
                    }

                    if (socketException.ErrorCode == (int)SocketError.HostNotFound)
                    {
                        ApplicationMessageBox.ShowError(this.ParentForm,
                            string.Format(_msg_hostNotFound,
                                _machineTextBox.Text.Trim(), _portEditor.Value));
                        isExceptionHandled = true;
                        _saveUri = null;
                    }
                }



                // Every error path, handled or not, nulls _saveUri, so a failed test never writes
                // the endpoint.
                if(!isExceptionHandled)
                {
                    ApplicationMessageBox.ShowError(this.ParentForm, "The Authentication Provider connection test failed.", e.Error);
                    _saveUri = null;
                }
            }

            if(_saving)
            {
                // The save worker starts even when _saveUri is null, because its cancelled
                // completion is what re-enables the buttons and panel after an aborted save.
                InitializeSaveWorker();
                _saveWorker.RunWorkerAsync(_saveUri);
            }
        }

        private void _saveWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            // A null argument means the test failed or the user declined, so the worker ends as
            // cancelled and no message is shown.
            if(e.Argument == null)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                ApplicationController.Default.SetPulseAuthenticationProvider(e.Argument as Uri);
            }
            catch
            {
                // Once cancellation has been requested, an exception is swallowed so that the run
                // reports as cancelled rather than as an error.
                if(worker != null && worker.CancellationPending)
                {
                    return;
                }
                throw;
            }
            finally
            {
                if(worker != null)
                {
                    e.Cancel = worker.CancellationPending;
                }
            }
        }

        private void _saveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The controls are restored and _saving is cleared before the cancellation check, so
            // an aborted save also unlocks the page.
            _testProgressControl.Active = _testProgressControl.Visible = false;
            _testButton.Enabled = _saveButton.Enabled = true;
            _contentPanel.Enabled = true;
            _saving = false;

            if(e.Cancelled)
            {
                return;
            }

            if(e.Error == null)
            {
                ChangesPending = false;
                ApplicationMessageBox.ShowInfo(this.ParentForm, "The Authentication Provider configuration has been saved.");
            }
            else
            {
                ApplicationMessageBox.ShowError(this.ParentForm, "An error occurred while saving the Authentication Provider configuration.", e.Error);
            }
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            if(disposing)
            {
                // Unsubscribing stops the model's event from calling Initialize on this page after
                // it has been disposed.
                ApplicationModel.Default.PulseRepositoryStatusChanged -= ApplicationModel_PulseRepositoryStatusChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the Click and ValueChanged handlers along with the initial
        /// worker handlers. The port editor is limited to values from 0 to 65535.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            _contentPanel = new System.Windows.Forms.Panel();
            _testButton = new Infragistics.Win.Misc.UltraButton();
            _saveButton = new Infragistics.Win.Misc.UltraButton();
            _testProgressControl = new MRG.Controls.UI.LoadingCircle();
            _optionsPanel = new System.Windows.Forms.TableLayoutPanel();
            label7 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            _machineTextBox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            _portEditor = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            _authenticationProviderImage = new System.Windows.Forms.PictureBox();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            _initializeWorker = new System.ComponentModel.BackgroundWorker();
            _testConnectionWorker = new System.ComponentModel.BackgroundWorker();
            _saveWorker = new System.ComponentModel.BackgroundWorker();
            _contentPanel.SuspendLayout();
            _optionsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_machineTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_portEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_authenticationProviderImage)).BeginInit();
            this.SuspendLayout();
            // 
            // _contentPanel
            // 
            _contentPanel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            _contentPanel.Controls.Add(_testButton);
            _contentPanel.Controls.Add(_saveButton);
            _contentPanel.Controls.Add(_testProgressControl);
            _contentPanel.Controls.Add(_optionsPanel);
            _contentPanel.Location = new System.Drawing.Point(11, 92);
            _contentPanel.Name = "_contentPanel";
            _contentPanel.Size = new System.Drawing.Size(529, 268);
            _contentPanel.TabIndex = 17;
            // 
            // _testButton
            // 
            _testButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance8.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(228)))), ((int)(((byte)(228)))));
            appearance8.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance8.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            appearance8.BorderColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(136)))), ((int)(((byte)(136)))));
            _testButton.Appearance = appearance8;
            _testButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _testButton.Location = new System.Drawing.Point(316, 97);
            _testButton.Name = "_testButton";
            _testButton.ShowFocusRect = false;
            _testButton.ShowOutline = false;
            _testButton.Size = new System.Drawing.Size(75, 23);
            _testButton.TabIndex = 2;
            _testButton.Text = "Test";
            _testButton.UseAppStyling = false;
            _testButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _testButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            _testButton.Click += _testButton_Click;
            // 
            // _saveButton
            // 
            _saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(57)))));
            appearance7.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(146)))), ((int)(((byte)(13)))));
            appearance7.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance7.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(110)))), ((int)(((byte)(0)))));
            appearance7.ForeColor = System.Drawing.Color.White;
            _saveButton.Appearance = appearance7;
            _saveButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _saveButton.Location = new System.Drawing.Point(397, 97);
            _saveButton.Name = "_saveButton";
            _saveButton.ShowFocusRect = false;
            _saveButton.ShowOutline = false;
            _saveButton.Size = new System.Drawing.Size(75, 23);
            _saveButton.TabIndex = 3;
            _saveButton.Text = "Save";
            _saveButton.UseAppStyling = false;
            _saveButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _saveButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            _saveButton.Click += _saveButton_Click;
            // 
            // _testProgressControl
            // 
            _testProgressControl.Active = false;
            _testProgressControl.Color = System.Drawing.Color.Gray;
            _testProgressControl.InnerCircleRadius = 5;
            _testProgressControl.Location = new System.Drawing.Point(274, 94);
            _testProgressControl.Name = "_testProgressControl";
            _testProgressControl.NumberSpoke = 12;
            _testProgressControl.OuterCircleRadius = 11;
            _testProgressControl.RotationSpeed = 70;
            _testProgressControl.Size = new System.Drawing.Size(39, 31);
            _testProgressControl.SpokeThickness = 2;
            _testProgressControl.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.MacOSX;
            _testProgressControl.TabIndex = 12;
            _testProgressControl.Visible = false;
            // 
            // _optionsPanel
            // 
            _optionsPanel.ColumnCount = 2;
            _optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 157F));
            _optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _optionsPanel.Controls.Add(label7, 0, 1);
            _optionsPanel.Controls.Add(label4, 0, 0);
            _optionsPanel.Controls.Add(_machineTextBox, 1, 0);
            _optionsPanel.Controls.Add(_portEditor, 1, 1);
            _optionsPanel.Location = new System.Drawing.Point(53, 20);
            _optionsPanel.Name = "_optionsPanel";
            _optionsPanel.RowCount = 2;
            _optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            _optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            _optionsPanel.Size = new System.Drawing.Size(422, 71);
            _optionsPanel.TabIndex = 0;
            // 
            // label7
            // 
            label7.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label7.AutoSize = true;
            label7.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            label7.Location = new System.Drawing.Point(117, 44);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(37, 18);
            label7.TabIndex = 12;
            label7.Text = "Port";
            // 
            // label4
            // 
            label4.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            label4.Location = new System.Drawing.Point(5, 8);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(149, 18);
            label4.TabIndex = 3;
            label4.Text = "Machine Name or IP";
            // 
            // _machineTextBox
            // 
            _machineTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            appearance9.BorderColor = System.Drawing.Color.DarkGray;
            _machineTextBox.Appearance = appearance9;
            _machineTextBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.HighlightFlat;
            _machineTextBox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _machineTextBox.Location = new System.Drawing.Point(160, 4);
            _machineTextBox.Name = "_machineTextBox";
            _machineTextBox.Size = new System.Drawing.Size(259, 27);
            _machineTextBox.TabIndex = 0;
            _machineTextBox.UseAppStyling = false;
            _machineTextBox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _machineTextBox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            _machineTextBox.ValueChanged += ValueChanged;
            // 
            // _portEditor
            // 
            _portEditor.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            _portEditor.BorderStyle = Infragistics.Win.UIElementBorderStyle.HighlightFlat;
            _portEditor.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _portEditor.Location = new System.Drawing.Point(160, 39);
            _portEditor.MaxValue = 65535;
            _portEditor.MinValue = 0;
            _portEditor.Name = "_portEditor";
            _portEditor.PromptChar = ' ';
            _portEditor.Size = new System.Drawing.Size(259, 27);
            _portEditor.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.WhenFocused;
            _portEditor.SpinIncrement = 1;
            _portEditor.TabIndex = 1;
            _portEditor.UseAppStyling = false;
            _portEditor.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _portEditor.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            _portEditor.ValueChanged += ValueChanged;
            // 
            // _authenticationProviderImage
            //
            _authenticationProviderImage.Image = global::Melretro.Newsfeed.PlatformManager.Properties.Resources.AuthProvider48;
            _authenticationProviderImage.Location = new System.Drawing.Point(15, 15);
            _authenticationProviderImage.Name = "_authenticationProviderImage";
            _authenticationProviderImage.Size = new System.Drawing.Size(48, 48);
            _authenticationProviderImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            _authenticationProviderImage.TabIndex = 16;
            _authenticationProviderImage.TabStop = false;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            label2.Location = new System.Drawing.Point(71, 50);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(619, 22);
            label2.TabIndex = 15;
            label2.Text = "Provide the Authentication Provider endpoint for the Newsfeed Platform";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Arial", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            label1.Location = new System.Drawing.Point(69, 15);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(295, 32);
            label1.TabIndex = 14;
            label1.Text = "Authentication Provider";
            // 
            // _initializeWorker
            // 
            _initializeWorker.WorkerSupportsCancellation = true;
            _initializeWorker.DoWork += _initializeWorker_DoWork;
            _initializeWorker.RunWorkerCompleted += _initializeWorker_RunWorkerCompleted;
            // 
            // _testConnectionWorker
            // 
            _testConnectionWorker.DoWork += _testConnectionWorker_DoWork;
            _testConnectionWorker.RunWorkerCompleted += _testConnectionWorker_RunWorkerCompleted;
            // 
            // _saveWorker
            // 
            _saveWorker.WorkerSupportsCancellation = true;
            // 
            // AuthenticationProviderPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(_contentPanel);
            this.Controls.Add(_authenticationProviderImage);
            this.Controls.Add(label2);
            this.Controls.Add(label1);
            this.Name = "AuthenticationProviderPage";
            this.Size = new System.Drawing.Size(725, 455);
            _contentPanel.ResumeLayout(false);
            _optionsPanel.ResumeLayout(false);
            _optionsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_machineTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(_portEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(_authenticationProviderImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel _optionsPanel;
        private System.Windows.Forms.Panel _contentPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox _authenticationProviderImage;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _machineTextBox;
        private System.Windows.Forms.Label label4;
        private Infragistics.Win.Misc.UltraButton _saveButton;
        private Infragistics.Win.Misc.UltraButton _testButton;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor _portEditor;
        private System.Windows.Forms.Label label7;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Initialize replaces _initializeWorker and InitializeSaveWorker replaces _saveWorker at
        /// run time; _testConnectionWorker stays the same instance for the page's whole life.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _initializeWorker;
        private System.ComponentModel.BackgroundWorker _testConnectionWorker;
        private System.ComponentModel.BackgroundWorker _saveWorker;
        private MRG.Controls.UI.LoadingCircle _testProgressControl;

        #endregion
    }
}

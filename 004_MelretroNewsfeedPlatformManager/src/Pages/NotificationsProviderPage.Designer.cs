namespace Melretro.Newsfeed.PlatformManager.Pages
{
    partial class NotificationsProviderPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                ApplicationModel.Default.PulseRepositoryStatusChanged -= ApplicationModel_PulseRepositoryStatusChanged;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            this._notificationServerImage = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._contentPanel = new System.Windows.Forms.Panel();
            this._testButton = new Infragistics.Win.Misc.UltraButton();
            this._saveButton = new Infragistics.Win.Misc.UltraButton();
            this._testProgressControl = new MRG.Controls.UI.LoadingCircle();
            this._optionsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._serverTextBox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this._serverPortEditor = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.label3 = new System.Windows.Forms.Label();
            this._timeoutSlider = new System.Windows.Forms.TrackBar();
            this._timeoutEditor = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this._timeoutLabel = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this._loginPasswordTextbox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this._loginNameTextbox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.label5 = new System.Windows.Forms.Label();
            this._requiresAuthentication = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this._senderNameTextbox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this._senderEmailTextbox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.label9 = new System.Windows.Forms.Label();
            this._initializeWorker = new System.ComponentModel.BackgroundWorker();
            this._testConnectionWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this._notificationServerImage)).BeginInit();
            this._contentPanel.SuspendLayout();
            this._optionsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._serverTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._serverPortEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._timeoutSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._timeoutEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._loginPasswordTextbox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._loginNameTextbox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._senderNameTextbox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._senderEmailTextbox)).BeginInit();
            this.SuspendLayout();
            // 
            // _notificationServerImage
            // 
            this._notificationServerImage.Image = global::Melretro.Newsfeed.PlatformManager.Properties.Resources.NotificationServer48;
            this._notificationServerImage.Location = new System.Drawing.Point(15, 15);
            this._notificationServerImage.Name = "_notificationServerImage";
            this._notificationServerImage.Size = new System.Drawing.Size(48, 48);
            this._notificationServerImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._notificationServerImage.TabIndex = 19;
            this._notificationServerImage.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.label2.Location = new System.Drawing.Point(71, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(647, 22);
            this.label2.TabIndex = 18;
            this.label2.Text = "Setup the email server the Newsfeed Platform will use to send notifications";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.label1.Location = new System.Drawing.Point(69, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(236, 32);
            this.label1.TabIndex = 17;
            this.label1.Text = "Notification Server";
            // 
            // _contentPanel
            // 
            this._contentPanel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this._contentPanel.Controls.Add(this._testButton);
            this._contentPanel.Controls.Add(this._saveButton);
            this._contentPanel.Controls.Add(this._testProgressControl);
            this._contentPanel.Controls.Add(this._optionsPanel);
            this._contentPanel.Location = new System.Drawing.Point(11, 92);
            this._contentPanel.Name = "_contentPanel";
            this._contentPanel.Size = new System.Drawing.Size(686, 350);
            this._contentPanel.TabIndex = 20;
            // 
            // _testButton
            // 
            this._testButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(228)))), ((int)(((byte)(228)))));
            appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            appearance1.BorderColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(136)))), ((int)(((byte)(136)))));
            this._testButton.Appearance = appearance1;
            this._testButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._testButton.Location = new System.Drawing.Point(303, 311);
            this._testButton.Name = "_testButton";
            this._testButton.ShowFocusRect = false;
            this._testButton.ShowOutline = false;
            this._testButton.Size = new System.Drawing.Size(75, 23);
            this._testButton.TabIndex = 9;
            this._testButton.Text = "Test";
            this._testButton.UseAppStyling = false;
            this._testButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._testButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._testButton.Click += new System.EventHandler(this._testButton_Click);
            // 
            // _saveButton
            // 
            this._saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(57)))));
            appearance2.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(146)))), ((int)(((byte)(13)))));
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(110)))), ((int)(((byte)(0)))));
            appearance2.ForeColor = System.Drawing.Color.White;
            this._saveButton.Appearance = appearance2;
            this._saveButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._saveButton.Location = new System.Drawing.Point(384, 311);
            this._saveButton.Name = "_saveButton";
            this._saveButton.ShowFocusRect = false;
            this._saveButton.ShowOutline = false;
            this._saveButton.Size = new System.Drawing.Size(75, 23);
            this._saveButton.TabIndex = 10;
            this._saveButton.Text = "Save";
            this._saveButton.UseAppStyling = false;
            this._saveButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._saveButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._saveButton.Click += new System.EventHandler(this._saveButton_Click);
            // 
            // _testProgressControl
            // 
            this._testProgressControl.Active = false;
            this._testProgressControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._testProgressControl.Color = System.Drawing.Color.Gray;
            this._testProgressControl.InnerCircleRadius = 5;
            this._testProgressControl.Location = new System.Drawing.Point(261, 308);
            this._testProgressControl.Name = "_testProgressControl";
            this._testProgressControl.NumberSpoke = 12;
            this._testProgressControl.OuterCircleRadius = 11;
            this._testProgressControl.RotationSpeed = 70;
            this._testProgressControl.Size = new System.Drawing.Size(39, 31);
            this._testProgressControl.SpokeThickness = 2;
            this._testProgressControl.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.MacOSX;
            this._testProgressControl.TabIndex = 12;
            this._testProgressControl.Visible = false;
            // 
            // _optionsPanel
            // 
            this._optionsPanel.ColumnCount = 4;
            this._optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 157F));
            this._optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 58F));
            this._optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 147F));
            this._optionsPanel.Controls.Add(this.label7, 0, 1);
            this._optionsPanel.Controls.Add(this.label4, 0, 0);
            this._optionsPanel.Controls.Add(this._serverTextBox, 1, 0);
            this._optionsPanel.Controls.Add(this._serverPortEditor, 1, 1);
            this._optionsPanel.Controls.Add(this.label3, 0, 2);
            this._optionsPanel.Controls.Add(this._timeoutSlider, 1, 2);
            this._optionsPanel.Controls.Add(this._timeoutEditor, 2, 2);
            this._optionsPanel.Controls.Add(this._timeoutLabel, 3, 2);
            this._optionsPanel.Controls.Add(this.label6, 0, 6);
            this._optionsPanel.Controls.Add(this._loginPasswordTextbox, 1, 6);
            this._optionsPanel.Controls.Add(this._loginNameTextbox, 1, 5);
            this._optionsPanel.Controls.Add(this.label5, 0, 5);
            this._optionsPanel.Controls.Add(this._requiresAuthentication, 1, 4);
            this._optionsPanel.Controls.Add(this.label8, 0, 8);
            this._optionsPanel.Controls.Add(this._senderNameTextbox, 1, 8);
            this._optionsPanel.Controls.Add(this._senderEmailTextbox, 1, 9);
            this._optionsPanel.Controls.Add(this.label9, 0, 9);
            this._optionsPanel.Location = new System.Drawing.Point(53, 20);
            this._optionsPanel.Name = "_optionsPanel";
            this._optionsPanel.RowCount = 10;
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._optionsPanel.Size = new System.Drawing.Size(556, 278);
            this._optionsPanel.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.label7.Location = new System.Drawing.Point(117, 36);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(37, 18);
            this.label7.TabIndex = 12;
            this.label7.Text = "Port";
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.label4.Location = new System.Drawing.Point(54, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 18);
            this.label4.TabIndex = 3;
            this.label4.Text = "Server Name";
            // 
            // _serverTextBox
            // 
            this._serverTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            appearance3.BorderColor = System.Drawing.Color.DarkGray;
            this._serverTextBox.Appearance = appearance3;
            this._serverTextBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            this._optionsPanel.SetColumnSpan(this._serverTextBox, 2);
            this._serverTextBox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._serverTextBox.Location = new System.Drawing.Point(160, 3);
            this._serverTextBox.Name = "_serverTextBox";
            this._serverTextBox.Size = new System.Drawing.Size(246, 27);
            this._serverTextBox.TabIndex = 0;
            this._serverTextBox.UseAppStyling = false;
            this._serverTextBox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._serverTextBox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._serverTextBox.ValueChanged += new System.EventHandler(this.ValueChanged);
            this._serverTextBox.TextChanged += new System.EventHandler(this._textbox_TextChanged);
            // 
            // _serverPortEditor
            // 
            this._serverPortEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._serverPortEditor.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            this._optionsPanel.SetColumnSpan(this._serverPortEditor, 2);
            this._serverPortEditor.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._serverPortEditor.Location = new System.Drawing.Point(160, 33);
            this._serverPortEditor.MaxValue = 65535;
            this._serverPortEditor.MinValue = 0;
            this._serverPortEditor.Name = "_serverPortEditor";
            this._serverPortEditor.PromptChar = ' ';
            this._serverPortEditor.Size = new System.Drawing.Size(246, 27);
            this._serverPortEditor.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.OnMouseEnter;
            this._serverPortEditor.SpinIncrement = 1;
            this._serverPortEditor.TabIndex = 1;
            this._serverPortEditor.UseAppStyling = false;
            this._serverPortEditor.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._serverPortEditor.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._serverPortEditor.ValueChanged += new System.EventHandler(this.ValueChanged);
            this._serverPortEditor.BeforeExitEditMode += new Infragistics.Win.BeforeExitEditModeEventHandler(this._editor_BeforeExitEditMode);
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.label3.Location = new System.Drawing.Point(91, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 18);
            this.label3.TabIndex = 14;
            this.label3.Text = "Timeout";
            // 
            // _timeoutSlider
            // 
            this._timeoutSlider.LargeChange = 10;
            this._timeoutSlider.Location = new System.Drawing.Point(157, 70);
            this._timeoutSlider.Margin = new System.Windows.Forms.Padding(0, 10, 0, 3);
            this._timeoutSlider.Maximum = 600;
            this._timeoutSlider.Minimum = 10;
            this._timeoutSlider.Name = "_timeoutSlider";
            this._optionsPanel.SetRowSpan(this._timeoutSlider, 2);
            this._timeoutSlider.Size = new System.Drawing.Size(188, 37);
            this._timeoutSlider.TabIndex = 2;
            this._timeoutSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this._timeoutSlider.Value = 90;
            this._timeoutSlider.ValueChanged += new System.EventHandler(this._timeoutSlider_ValueChanged);
            // 
            // _timeoutEditor
            // 
            this._timeoutEditor.AutoSize = false;
            this._timeoutEditor.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            this._timeoutEditor.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._timeoutEditor.Location = new System.Drawing.Point(354, 63);
            this._timeoutEditor.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.Raw;
            this._timeoutEditor.MaskInput = "nnn";
            this._timeoutEditor.MaxValue = 600;
            this._timeoutEditor.MinValue = 10;
            this._timeoutEditor.Name = "_timeoutEditor";
            this._timeoutEditor.Nullable = true;
            this._timeoutEditor.Size = new System.Drawing.Size(52, 21);
            this._timeoutEditor.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.OnMouseEnter;
            this._timeoutEditor.SpinWrap = true;
            this._timeoutEditor.TabIndex = 3;
            this._timeoutEditor.UseAppStyling = false;
            this._timeoutEditor.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            this._timeoutEditor.Value = 90;
            this._timeoutEditor.ValueChanged += new System.EventHandler(this._timeoutEditor_ValueChanged);
            this._timeoutEditor.BeforeExitEditMode += new Infragistics.Win.BeforeExitEditModeEventHandler(this._editor_BeforeExitEditMode);
            this._timeoutEditor.ValidationError += new Infragistics.Win.UltraWinEditors.UltraNumericEditorBase.ValidationErrorEventHandler(this._timeoutEditor_ValidationError);
            // 
            // _timeoutLabel
            // 
            this._timeoutLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._timeoutLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._timeoutLabel.Location = new System.Drawing.Point(412, 60);
            this._timeoutLabel.Name = "_timeoutLabel";
            this._timeoutLabel.Size = new System.Drawing.Size(141, 30);
            this._timeoutLabel.TabIndex = 17;
            this._timeoutLabel.Text = "1 minute 30 seconds";
            this._timeoutLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.label6.Location = new System.Drawing.Point(76, 171);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(78, 18);
            this.label6.TabIndex = 20;
            this.label6.Text = "Password";
            // 
            // _loginPasswordTextbox
            // 
            this._loginPasswordTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            appearance4.BorderColor = System.Drawing.Color.DarkGray;
            this._loginPasswordTextbox.Appearance = appearance4;
            this._loginPasswordTextbox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            this._optionsPanel.SetColumnSpan(this._loginPasswordTextbox, 2);
            this._loginPasswordTextbox.Enabled = false;
            this._loginPasswordTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._loginPasswordTextbox.Location = new System.Drawing.Point(160, 168);
            this._loginPasswordTextbox.Name = "_loginPasswordTextbox";
            this._loginPasswordTextbox.PasswordChar = '•';
            this._loginPasswordTextbox.Size = new System.Drawing.Size(246, 27);
            this._loginPasswordTextbox.TabIndex = 6;
            this._loginPasswordTextbox.UseAppStyling = false;
            this._loginPasswordTextbox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._loginPasswordTextbox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._loginPasswordTextbox.ValueChanged += new System.EventHandler(this.ValueChanged);
            this._loginPasswordTextbox.TextChanged += new System.EventHandler(this._textbox_TextChanged);
            // 
            // _loginNameTextbox
            // 
            this._loginNameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            appearance5.BorderColor = System.Drawing.Color.DarkGray;
            this._loginNameTextbox.Appearance = appearance5;
            this._loginNameTextbox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            this._optionsPanel.SetColumnSpan(this._loginNameTextbox, 2);
            this._loginNameTextbox.Enabled = false;
            this._loginNameTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._loginNameTextbox.Location = new System.Drawing.Point(160, 138);
            this._loginNameTextbox.Name = "_loginNameTextbox";
            this._loginNameTextbox.Size = new System.Drawing.Size(246, 27);
            this._loginNameTextbox.TabIndex = 5;
            this._loginNameTextbox.UseAppStyling = false;
            this._loginNameTextbox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._loginNameTextbox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._loginNameTextbox.ValueChanged += new System.EventHandler(this.ValueChanged);
            this._loginNameTextbox.TextChanged += new System.EventHandler(this._textbox_TextChanged);
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.label5.Location = new System.Drawing.Point(19, 141);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(135, 18);
            this.label5.TabIndex = 18;
            this.label5.Text = "Logon User Name";
            // 
            // _requiresAuthentication
            // 
            this._requiresAuthentication.AutoSize = true;
            this._optionsPanel.SetColumnSpan(this._requiresAuthentication, 3);
            this._requiresAuthentication.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._requiresAuthentication.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this._requiresAuthentication.Location = new System.Drawing.Point(160, 113);
            this._requiresAuthentication.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this._requiresAuthentication.Name = "_requiresAuthentication";
            this._requiresAuthentication.Size = new System.Drawing.Size(221, 21);
            this._requiresAuthentication.TabIndex = 4;
            this._requiresAuthentication.Text = "Server requires authentication";
            this._requiresAuthentication.UseVisualStyleBackColor = true;
            this._requiresAuthentication.CheckedChanged += new System.EventHandler(this._requiresAuthentication_CheckedChanged);
            // 
            // label8
            // 
            this.label8.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.label8.Location = new System.Drawing.Point(49, 221);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(105, 18);
            this.label8.TabIndex = 23;
            this.label8.Text = "Sender Name";
            // 
            // _senderNameTextbox
            // 
            this._senderNameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            appearance6.BorderColor = System.Drawing.Color.DarkGray;
            this._senderNameTextbox.Appearance = appearance6;
            this._senderNameTextbox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            this._optionsPanel.SetColumnSpan(this._senderNameTextbox, 2);
            this._senderNameTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._senderNameTextbox.Location = new System.Drawing.Point(160, 218);
            this._senderNameTextbox.Name = "_senderNameTextbox";
            this._senderNameTextbox.Size = new System.Drawing.Size(246, 27);
            this._senderNameTextbox.TabIndex = 7;
            this._senderNameTextbox.UseAppStyling = false;
            this._senderNameTextbox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._senderNameTextbox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._senderNameTextbox.ValueChanged += new System.EventHandler(this.ValueChanged);
            this._senderNameTextbox.TextChanged += new System.EventHandler(this._textbox_TextChanged);
            // 
            // _senderEmailTextbox
            // 
            this._senderEmailTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            appearance7.BorderColor = System.Drawing.Color.DarkGray;
            this._senderEmailTextbox.Appearance = appearance7;
            this._senderEmailTextbox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            this._optionsPanel.SetColumnSpan(this._senderEmailTextbox, 2);
            this._senderEmailTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._senderEmailTextbox.Location = new System.Drawing.Point(160, 248);
            this._senderEmailTextbox.Name = "_senderEmailTextbox";
            this._senderEmailTextbox.Size = new System.Drawing.Size(246, 27);
            this._senderEmailTextbox.TabIndex = 8;
            this._senderEmailTextbox.UseAppStyling = false;
            this._senderEmailTextbox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._senderEmailTextbox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._senderEmailTextbox.ValueChanged += new System.EventHandler(this.ValueChanged);
            this._senderEmailTextbox.TextChanged += new System.EventHandler(this._textbox_TextChanged);
            // 
            // label9
            // 
            this.label9.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            this.label9.Location = new System.Drawing.Point(106, 252);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(48, 18);
            this.label9.TabIndex = 24;
            this.label9.Text = "Email";
            // 
            // _initializeWorker
            // 
            this._initializeWorker.WorkerSupportsCancellation = true;
            this._initializeWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this._initializeWorker_DoWork);
            this._initializeWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._initializeWorker_RunWorkerCompleted);
            // 
            // NotificationsProviderPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this._contentPanel);
            this.Controls.Add(this._notificationServerImage);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "NotificationsProviderPage";
            this.Size = new System.Drawing.Size(725, 455);
            ((System.ComponentModel.ISupportInitialize)(this._notificationServerImage)).EndInit();
            this._contentPanel.ResumeLayout(false);
            this._optionsPanel.ResumeLayout(false);
            this._optionsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._serverTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._serverPortEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._timeoutSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._timeoutEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._loginPasswordTextbox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._loginNameTextbox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._senderNameTextbox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._senderEmailTextbox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.PictureBox _notificationServerImage;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel _contentPanel;
        private Infragistics.Win.Misc.UltraButton _testButton;
        private Infragistics.Win.Misc.UltraButton _saveButton;
        private MRG.Controls.UI.LoadingCircle _testProgressControl;
        private System.Windows.Forms.TableLayoutPanel _optionsPanel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label4;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _serverTextBox;
        private System.Windows.Forms.Label label3;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _loginNameTextbox;
        private System.Windows.Forms.Label label5;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _senderNameTextbox;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _senderEmailTextbox;
        private System.ComponentModel.BackgroundWorker _initializeWorker;
        private System.ComponentModel.BackgroundWorker _testConnectionWorker;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor _serverPortEditor;
        private System.Windows.Forms.TrackBar _timeoutSlider;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor _timeoutEditor;
        private System.Windows.Forms.Label _timeoutLabel;
        private System.Windows.Forms.Label label6;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _loginPasswordTextbox;
        private System.Windows.Forms.CheckBox _requiresAuthentication;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
    }
}

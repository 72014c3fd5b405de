using Infragistics.Win;

namespace Melretro.Newsfeed.PlatformManager.Dialogs
{
    partial class SmtpTestDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            _optionsPanel = new System.Windows.Forms.TableLayoutPanel();
            label7 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            _fromTextBox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            label3 = new System.Windows.Forms.Label();
            _toTextbox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            _subjectTextbox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            label5 = new System.Windows.Forms.Label();
            _messageTextbox = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            _sendButton = new Infragistics.Win.Misc.UltraButton();
            _testProgressControl = new MRG.Controls.UI.LoadingCircle();
            _cancelButton = new Infragistics.Win.Misc.UltraButton();
            _optionsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)_fromTextBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_toTextbox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_subjectTextbox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_messageTextbox).BeginInit();
            SuspendLayout();
            // 
            // _optionsPanel
            // 
            _optionsPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            _optionsPanel.ColumnCount = 3;
            _optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 82F));
            _optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _optionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            _optionsPanel.Controls.Add(label7, 0, 1);
            _optionsPanel.Controls.Add(label4, 0, 0);
            _optionsPanel.Controls.Add(_fromTextBox, 1, 0);
            _optionsPanel.Controls.Add(label3, 0, 2);
            _optionsPanel.Controls.Add(_toTextbox, 1, 1);
            _optionsPanel.Controls.Add(_subjectTextbox, 1, 2);
            _optionsPanel.Controls.Add(label5, 0, 4);
            _optionsPanel.Controls.Add(_messageTextbox, 1, 4);
            _optionsPanel.Location = new System.Drawing.Point(14, 12);
            _optionsPanel.Name = "_optionsPanel";
            _optionsPanel.RowCount = 6;
            _optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            _optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            _optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            _optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            _optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            _optionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _optionsPanel.Size = new System.Drawing.Size(506, 278);
            _optionsPanel.TabIndex = 1;
            // 
            // label7
            // 
            label7.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label7.AutoSize = true;
            label7.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            label7.Location = new System.Drawing.Point(55, 36);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(24, 18);
            label7.TabIndex = 12;
            label7.Text = "To";
            // 
            // label4
            // 
            label4.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            label4.Location = new System.Drawing.Point(34, 6);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(45, 18);
            label4.TabIndex = 3;
            label4.Text = "From";
            // 
            // _fromTextBox
            // 
            _fromTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            appearance1.BorderColor = System.Drawing.Color.DarkGray;
            _fromTextBox.Appearance = appearance1;
            _fromTextBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            _fromTextBox.Enabled = false;
            _fromTextBox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _fromTextBox.Location = new System.Drawing.Point(85, 3);
            _fromTextBox.MaxLength = 255;
            _fromTextBox.Name = "_fromTextBox";
            _fromTextBox.Size = new System.Drawing.Size(386, 27);
            _fromTextBox.TabIndex = 0;
            _fromTextBox.UseAppStyling = false;
            _fromTextBox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _fromTextBox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // label3
            // 
            label3.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            label3.Location = new System.Drawing.Point(19, 66);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(60, 18);
            label3.TabIndex = 14;
            label3.Text = "Subject";
            // 
            // _toTextbox
            // 
            _toTextbox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            appearance2.BorderColor = System.Drawing.Color.DarkGray;
            _toTextbox.Appearance = appearance2;
            _toTextbox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            _toTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _toTextbox.Location = new System.Drawing.Point(85, 33);
            _toTextbox.MaxLength = 255;
            _toTextbox.Name = "_toTextbox";
            _toTextbox.Size = new System.Drawing.Size(386, 27);
            _toTextbox.TabIndex = 1;
            _toTextbox.UseAppStyling = false;
            _toTextbox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _toTextbox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // _subjectTextbox
            // 
            _subjectTextbox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            appearance3.BorderColor = System.Drawing.Color.DarkGray;
            _subjectTextbox.Appearance = appearance3;
            _subjectTextbox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            _subjectTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _subjectTextbox.Location = new System.Drawing.Point(85, 63);
            _subjectTextbox.MaxLength = 255;
            _subjectTextbox.Name = "_subjectTextbox";
            _subjectTextbox.Size = new System.Drawing.Size(386, 27);
            _subjectTextbox.TabIndex = 2;
            _subjectTextbox.UseAppStyling = false;
            _subjectTextbox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _subjectTextbox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // label5
            // 
            label5.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label5.AutoSize = true;
            label5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(108)))), ((int)(((byte)(10)))));
            label5.Location = new System.Drawing.Point(6, 113);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(73, 18);
            label5.TabIndex = 18;
            label5.Text = "Message";
            // 
            // _messageTextbox
            // 
            appearance4.BorderColor = System.Drawing.Color.DarkGray;
            _messageTextbox.Appearance = appearance4;
            _messageTextbox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded1;
            _messageTextbox.Dock = System.Windows.Forms.DockStyle.Fill;
            _messageTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _messageTextbox.Location = new System.Drawing.Point(85, 113);
            _messageTextbox.Multiline = true;
            _messageTextbox.Name = "_messageTextbox";
            _optionsPanel.SetRowSpan(_messageTextbox, 2);
            _messageTextbox.Size = new System.Drawing.Size(386, 162);
            _messageTextbox.TabIndex = 3;
            _messageTextbox.UseAppStyling = false;
            _messageTextbox.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _messageTextbox.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // _sendButton
            // 
            _sendButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            appearance5.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(228)))), ((int)(((byte)(228)))));
            appearance5.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance5.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            appearance5.BorderColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(136)))), ((int)(((byte)(136)))));
            _sendButton.Appearance = appearance5;
            _sendButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _sendButton.Location = new System.Drawing.Point(329, 301);
            _sendButton.Name = "_sendButton";
            _sendButton.ShowFocusRect = false;
            _sendButton.ShowOutline = false;
            _sendButton.Size = new System.Drawing.Size(75, 23);
            _sendButton.TabIndex = 13;
            _sendButton.Text = "Send";
            _sendButton.UseAppStyling = false;
            _sendButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _sendButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            _sendButton.Click += this._sendButton_Click;
            // 
            // _testProgressControl
            // 
            _testProgressControl.Active = false;
            _testProgressControl.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            _testProgressControl.Color = System.Drawing.Color.Gray;
            _testProgressControl.InnerCircleRadius = 5;
            _testProgressControl.Location = new System.Drawing.Point(287, 298);
            _testProgressControl.Name = "_testProgressControl";
            _testProgressControl.NumberSpoke = 12;
            _testProgressControl.OuterCircleRadius = 11;
            _testProgressControl.RotationSpeed = 70;
            _testProgressControl.Size = new System.Drawing.Size(39, 31);
            _testProgressControl.SpokeThickness = 2;
            _testProgressControl.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.MacOSX;
            _testProgressControl.TabIndex = 14;
            _testProgressControl.Visible = false;
            // 
            // _cancelButton
            // 
            _cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            appearance6.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(228)))), ((int)(((byte)(228)))));
            appearance6.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance6.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            appearance6.BorderColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(136)))), ((int)(((byte)(136)))));
            _cancelButton.Appearance = appearance6;
            _cancelButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _cancelButton.Location = new System.Drawing.Point(410, 301);
            _cancelButton.Name = "_cancelButton";
            _cancelButton.ShowFocusRect = false;
            _cancelButton.ShowOutline = false;
            _cancelButton.Size = new System.Drawing.Size(75, 23);
            _cancelButton.TabIndex = 15;
            _cancelButton.Text = "Cancel";
            _cancelButton.UseAppStyling = false;
            _cancelButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            _cancelButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            _cancelButton.Click += this._cancelButton_Click;
            // 
            // SmtpTestDialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(533, 336);
            Controls.Add(_cancelButton);
            Controls.Add(_sendButton);
            Controls.Add(_testProgressControl);
            Controls.Add(_optionsPanel);
            Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SmtpTestDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Send Test Email";
            _optionsPanel.ResumeLayout(false);
            _optionsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)_fromTextBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)_toTextbox).EndInit();
            ((System.ComponentModel.ISupportInitialize)_subjectTextbox).EndInit();
            ((System.ComponentModel.ISupportInitialize)_messageTextbox).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _optionsPanel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label4;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _fromTextBox;
        private System.Windows.Forms.Label label3;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _toTextbox;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _subjectTextbox;
        private System.Windows.Forms.Label label5;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor _messageTextbox;
        private Infragistics.Win.Misc.UltraButton _sendButton;
        private MRG.Controls.UI.LoadingCircle _testProgressControl;
        private Infragistics.Win.Misc.UltraButton _cancelButton;
    }
}

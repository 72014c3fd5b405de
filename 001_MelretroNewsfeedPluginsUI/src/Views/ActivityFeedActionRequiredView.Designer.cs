namespace Melretro.Newsfeed.Plugins.UI.Views
{
    partial class ActivityFeedActionRequiredView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityFeedActionRequiredView));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.label4 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this._actionButton = new Infragistics.Win.Misc.UltraButton();
            this._lastLoginLabel = new System.Windows.Forms.Label();
            this._newsfeedNotConfiguredText = new System.Windows.Forms.Label();
            this._newsfeedRequirementsLink = new System.Windows.Forms.LinkLabel();
            this._newsfeedInstallLink = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Arial", 18F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(92)))), ((int)(((byte)(0)))));
            this.label4.Location = new System.Drawing.Point(192, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(186, 28);
            this.label4.TabIndex = 35;
            this.label4.Text = "Melretro Newsfeed";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.label8.Location = new System.Drawing.Point(8, 9);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(373, 29);
            this.label8.TabIndex = 33;
            this.label8.Text = "Welcome to the Melretro Newsfeed";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.label5.Location = new System.Drawing.Point(10, 41);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(451, 92);
            this.label5.TabIndex = 34;
            this.label5.Text = resources.GetString("label5.Text");
            // 
            // _actionButton
            // 
            this._actionButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            appearance1.BackColor = System.Drawing.Color.Transparent;
            appearance1.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance1.ForeColor = System.Drawing.Color.White;
            appearance1.ImageBackground = global::Melretro.Newsfeed.Plugins.Properties.Resources.BlueButtonBackground;
            this._actionButton.Appearance = appearance1;
            this._actionButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this._actionButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this._actionButton.Font = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Bold);
            this._actionButton.Location = new System.Drawing.Point(158, 206);
            this._actionButton.Name = "_actionButton";
            this._actionButton.ShowOutline = false;
            this._actionButton.Size = new System.Drawing.Size(150, 45);
            this._actionButton.TabIndex = 36;
            this._actionButton.Text = "Learn More";
            this._actionButton.UseAppStyling = false;
            this._actionButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this._actionButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._actionButton.Click += new System.EventHandler(this._actionButton_Click);
            // 
            // _lastLoginLabel
            // 
            this._lastLoginLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._lastLoginLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lastLoginLabel.Location = new System.Drawing.Point(7, 256);
            this._lastLoginLabel.Name = "_lastLoginLabel";
            this._lastLoginLabel.Size = new System.Drawing.Size(454, 23);
            this._lastLoginLabel.TabIndex = 37;
            this._lastLoginLabel.Text = "< Last Login >";
            this._lastLoginLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _newsfeedNotConfiguredText
            // 
            this._newsfeedNotConfiguredText.BackColor = System.Drawing.Color.Transparent;
            this._newsfeedNotConfiguredText.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._newsfeedNotConfiguredText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this._newsfeedNotConfiguredText.Location = new System.Drawing.Point(10, 141);
            this._newsfeedNotConfiguredText.Name = "_newsfeedNotConfiguredText";
            this._newsfeedNotConfiguredText.Size = new System.Drawing.Size(451, 56);
            this._newsfeedNotConfiguredText.TabIndex = 38;
            this._newsfeedNotConfiguredText.Text = "SQLdiagnostic manager is currently not configured to use Melretro Newsfeed. Learn mor" +
                "e about the Melretro Newsfeed requirements and how to install it.";
            // 
            // _newsfeedRequirementsLink
            // 
            this._newsfeedRequirementsLink.AutoSize = true;
            this._newsfeedRequirementsLink.Font = new System.Drawing.Font("Arial", 11.25F);
            this._newsfeedRequirementsLink.Location = new System.Drawing.Point(225, 158);
            this._newsfeedRequirementsLink.Name = "_newsfeedRequirementsLink";
            this._newsfeedRequirementsLink.Size = new System.Drawing.Size(199, 17);
            this._newsfeedRequirementsLink.TabIndex = 39;
            this._newsfeedRequirementsLink.TabStop = true;
            this._newsfeedRequirementsLink.Text = "Melretro Newsfeed requirements";
            this._newsfeedRequirementsLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._newsfeedRequirementsLink_LinkClicked);
            // 
            // _newsfeedInstallLink
            // 
            this._newsfeedInstallLink.AutoSize = true;
            this._newsfeedInstallLink.Font = new System.Drawing.Font("Arial", 11.25F);
            this._newsfeedInstallLink.Location = new System.Drawing.Point(10, 176);
            this._newsfeedInstallLink.Name = "_newsfeedInstallLink";
            this._newsfeedInstallLink.Size = new System.Drawing.Size(107, 17);
            this._newsfeedInstallLink.TabIndex = 40;
            this._newsfeedInstallLink.TabStop = true;
            this._newsfeedInstallLink.Text = "how to install it.";
            this._newsfeedInstallLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._newsfeedInstallLink_LinkClicked);
            // 
            // ActivityFeedActionRequiredView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this._newsfeedInstallLink);
            this.Controls.Add(this._newsfeedRequirementsLink);
            this.Controls.Add(this._newsfeedNotConfiguredText);
            this.Controls.Add(this._lastLoginLabel);
            this.Controls.Add(this._actionButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label5);
            this.Name = "ActivityFeedActionRequiredView";
            this.Size = new System.Drawing.Size(468, 456);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label5;
        private Infragistics.Win.Misc.UltraButton _actionButton;
        private System.Windows.Forms.Label _lastLoginLabel;
        private System.Windows.Forms.Label _newsfeedNotConfiguredText;
        private System.Windows.Forms.LinkLabel _newsfeedRequirementsLink;
        private System.Windows.Forms.LinkLabel _newsfeedInstallLink;
    }
}

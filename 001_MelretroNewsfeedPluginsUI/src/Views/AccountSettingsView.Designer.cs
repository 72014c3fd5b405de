namespace Melretro.Newsfeed.Plugins.UI.Views
{
    partial class AccountSettingsView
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
            this._contentPanel = new System.Windows.Forms.Panel();
            this._settingsContainer = new Melretro.Newsfeed.Plugins.UI.Controls.GradientPanel();
            this._footerPanel = new System.Windows.Forms.Panel();
            this._headerPanel = new System.Windows.Forms.Panel();
            this._helpPictureBox = new System.Windows.Forms.PictureBox();
            this._titlePictureBox = new System.Windows.Forms.PictureBox();
            this._titleLabel = new System.Windows.Forms.Label();
            this._helpLinkLabel = new System.Windows.Forms.LinkLabel();
            this._contentPanel.SuspendLayout();
            this._headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._helpPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._titlePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _contentPanel
            // 
            this._contentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this._contentPanel.Controls.Add(this._settingsContainer);
            this._contentPanel.Controls.Add(this._footerPanel);
            this._contentPanel.Controls.Add(this._headerPanel);
            this._contentPanel.Location = new System.Drawing.Point(53, 0);
            this._contentPanel.Name = "_contentPanel";
            this._contentPanel.Size = new System.Drawing.Size(795, 719);
            this._contentPanel.TabIndex = 0;
            // 
            // _settingsContainer
            // 
            this._settingsContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this._settingsContainer.BackColor2 = System.Drawing.Color.White;
            this._settingsContainer.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(179)))), ((int)(((byte)(179)))));
            this._settingsContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsContainer.FillStyle = Melretro.Newsfeed.Plugins.UI.Controls.GradientPanelFillStyle.Solid;
            this._settingsContainer.Location = new System.Drawing.Point(0, 60);
            this._settingsContainer.Name = "_settingsContainer";
            this._settingsContainer.Padding = new System.Windows.Forms.Padding(1);
            this._settingsContainer.Size = new System.Drawing.Size(795, 622);
            this._settingsContainer.TabIndex = 2;
            // 
            // _footerPanel
            // 
            this._footerPanel.BackColor = System.Drawing.Color.White;
            this._footerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._footerPanel.Location = new System.Drawing.Point(0, 682);
            this._footerPanel.Name = "_footerPanel";
            this._footerPanel.Size = new System.Drawing.Size(795, 37);
            this._footerPanel.TabIndex = 7;
            // 
            // _headerPanel
            // 
            this._headerPanel.Controls.Add(this._helpPictureBox);
            this._headerPanel.Controls.Add(this._titlePictureBox);
            this._headerPanel.Controls.Add(this._titleLabel);
            this._headerPanel.Controls.Add(this._helpLinkLabel);
            this._headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._headerPanel.Location = new System.Drawing.Point(0, 0);
            this._headerPanel.Name = "_headerPanel";
            this._headerPanel.Size = new System.Drawing.Size(795, 60);
            this._headerPanel.TabIndex = 1;
            // 
            // _helpPictureBox
            // 
            this._helpPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this._helpPictureBox.Image = global::Melretro.Newsfeed.Plugins.Properties.Resources.Help16_2;
            this._helpPictureBox.Location = new System.Drawing.Point(763, 25);
            this._helpPictureBox.Name = "_helpPictureBox";
            this._helpPictureBox.Size = new System.Drawing.Size(16, 16);
            this._helpPictureBox.TabIndex = 2;
            this._helpPictureBox.TabStop = false;
            this._helpPictureBox.Click += new System.EventHandler(this._helpPictureBox_Click);
            // 
            // _titlePictureBox
            // 
            this._titlePictureBox.Image = global::Melretro.Newsfeed.Plugins.Properties.Resources.GeneralSettings16;
            this._titlePictureBox.Location = new System.Drawing.Point(16, 22);
            this._titlePictureBox.Name = "_titlePictureBox";
            this._titlePictureBox.Size = new System.Drawing.Size(16, 16);
            this._titlePictureBox.TabIndex = 1;
            this._titlePictureBox.TabStop = false;
            // 
            // _titleLabel
            // 
            this._titleLabel.AutoSize = true;
            this._titleLabel.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._titleLabel.Location = new System.Drawing.Point(38, 19);
            this._titleLabel.Name = "_titleLabel";
            this._titleLabel.Size = new System.Drawing.Size(200, 22);
            this._titleLabel.TabIndex = 0;
            this._titleLabel.Text = _const_GeneralHeading;
            // 
            // _helpLinkLabel
            // 
            this._helpLinkLabel.AutoSize = true;
            this._helpLinkLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._helpLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this._helpLinkLabel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(132)))), ((int)(((byte)(180)))));
            this._helpLinkLabel.Location = new System.Drawing.Point(734, 27);
            this._helpLinkLabel.Name = "_helpLinkLabel";
            this._helpLinkLabel.Size = new System.Drawing.Size(28, 14);
            this._helpLinkLabel.TabIndex = 3;
            this._helpLinkLabel.TabStop = true;
            this._helpLinkLabel.Text = "Help";
            this._helpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._helpLinkLabel_LinkClicked);
            // 
            // AccountSettingsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this._contentPanel);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AccountSettingsView";
            this.Size = new System.Drawing.Size(901, 719);
            this._contentPanel.ResumeLayout(false);
            this._headerPanel.ResumeLayout(false);
            this._headerPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._helpPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._titlePictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel _contentPanel;
        private Melretro.Newsfeed.Plugins.UI.Controls.GradientPanel _settingsContainer;
        private System.Windows.Forms.Panel _headerPanel;
        private System.Windows.Forms.Label _titleLabel;
        private System.Windows.Forms.Panel _footerPanel;
        private System.Windows.Forms.PictureBox _titlePictureBox;
        private System.Windows.Forms.PictureBox _helpPictureBox;
        private System.Windows.Forms.LinkLabel _helpLinkLabel;
    }
}

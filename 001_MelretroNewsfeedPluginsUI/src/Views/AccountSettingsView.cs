/*
 * Hosts one of two account settings pages under a header whose icon and title match the page.
 * ShowView throws away the current page, builds a new one for the signed-in user and records which
 * type is active. RefreshView and ShowHelp then act on that recorded type. Each page's Resize
 * event keeps the content panel tall enough for the header, page and footer, so the view's
 * AutoScroll can scroll long pages.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Melretro.Newsfeed.Plugins.UI.Controls;
using Melretro.Newsfeed.Shared;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Plugins.UI.Views
{
    enum AccountSettingsViewType
    {
        General,
        Notifications
    }

    internal partial class AccountSettingsView : PulseBaseView
    {
        private const String _const_GeneralHeading = "My Account Settings";
        private const String _const_NotificationsHeading = "My Notification Settings";
        /// <summary>
        /// Starts as General, the enum's default, until ShowView records another type.
        /// </summary>
        private AccountSettingsViewType _activeView;
        private Controls.AccountSettings _accountSettings;
        private Controls.NotificationSettings _notificationSettings;        

        public AccountSettingsView()
        {
            InitializeComponent();
        }
        
        public AccountSettingsViewType GetActiveView()
        {
            return _activeView;
        }
             
        
        /// <summary>
        /// Arguments of any other type, including null, leave the page, header and active view
        /// unchanged.
        /// </summary>
        public void ShowView(object argument)
        {
            if (!(argument is AccountSettingsViewType))
            {
                return;
            }

            _settingsContainer.SuspendLayout();
            _settingsContainer.Controls.Clear();
            // Clear does not dispose the removed page, so it is disposed here to release its handles.
            _accountSettings?.Dispose();
            _notificationSettings?.Dispose();

            AccountSettingsViewType viewType = (AccountSettingsViewType)argument;
            switch (viewType)
            {
                case AccountSettingsViewType.General:
                    _titlePictureBox.Image = Newsfeed.Plugins.Properties.Resources.GeneralSettings16;
                    _titleLabel.Text = _const_GeneralHeading;
                    _accountSettings = new UI.Controls.AccountSettings(PulseModel.Default.CurrentUser.Id);
                    _accountSettings.Resize += new EventHandler(SettingsControl_Resize);
                    _accountSettings.Dock = DockStyle.Fill;
                    // Runs the resize handler once by hand so the content panel fits the new page
                    // before any Resize event fires.
                    SettingsControl_Resize(_accountSettings, new EventArgs());
                    _settingsContainer.Controls.Add(_accountSettings);
                    break;
                case AccountSettingsViewType.Notifications:
                    _titlePictureBox.Image = Newsfeed.Plugins.Properties.Resources.NotificationSettings16;
                    _titleLabel.Text = _const_NotificationsHeading;
                    _notificationSettings = new UI.Controls.NotificationSettings(PulseModel.Default.CurrentUser.Id);
                    _notificationSettings.Resize += new EventHandler(SettingsControl_Resize);
                    // Docked to the top rather than filling, so the page keeps its own height and
                    // the resize handler measures that height.
                    _notificationSettings.Dock = DockStyle.Top;
                    SettingsControl_Resize(_notificationSettings, new EventArgs());
                    _settingsContainer.Controls.Add(_notificationSettings);
                    break;
            }

            _settingsContainer.ResumeLayout();

            _activeView = viewType;
        }

        public override void ShowHelp()
        {
            // Any view other than Notifications falls back to the account settings topic.
            if (_activeView == AccountSettingsViewType.Notifications)
            {
                ApplicationHelper.ShowHelpTopic("Change Notification Settings.htm");
            }
            else
            {
                ApplicationHelper.ShowHelpTopic("Change Account Settings.htm");
            }
        }

        public override void RefreshView(bool isBackgroundRefresh)
        {
            // An empty container, as before the first ShowView, is rebuilt from the recorded type,
            // which is General by default.
            if (_settingsContainer.Controls.Count == 0)
            {
                ShowView(_activeView);
            }

            if (_activeView == AccountSettingsViewType.Notifications)
            {
                // Only the notifications page has a refresh step; the general page is left as
                // built.
                _notificationSettings.RefreshView();
            }
        }

        private void SettingsControl_Resize(object sender, EventArgs e)
        {
            // Grows the content panel to header plus page plus footer, but never below the view's
            // own height. With the designer's 60-pixel header and 37-pixel footer, an 800-pixel
            // page gives 897, while a 400-pixel page in a 719-pixel view gives 719.
            _contentPanel.Height = Math.Max(Height, _headerPanel.Height + ((UserControl)sender).Height + _footerPanel.Height);
        }

        private void _helpLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowHelp();
        }

        private void _helpPictureBox_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }
    }
}

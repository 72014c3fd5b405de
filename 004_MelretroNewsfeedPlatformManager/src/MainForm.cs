/*
 * Builds the main window entirely in code. It has a Status tab, which is a three-column grid with
 * one row per platform component and a line of counts, followed by one tab per settings page. The
 * form subscribes to the change events of the shared ApplicationModel.Default, so each status row
 * and the counts are redrawn from the model's current properties whenever the model reports a
 * change. It then fills them once directly, so they show the present values before any change
 * event arrives.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.PlatformManager.Pages;

namespace Melretro.Newsfeed.PlatformManager
{
    /// <summary>
    /// Main window: the status of each Newsfeed platform component with the application and user
    /// counts, and a tab for each configuration page.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Holds the Status tab first, then the pages in the order AddTab adds them.
        /// </summary>
        private readonly TabControl _tabControl;
        private readonly TableLayoutPanel _statusPanel;
        /// <summary>
        /// Each component gets a pair of labels from AddStatusRow: one for the status word in its
        /// colour, one for the first line of the model's message.
        /// </summary>
        private readonly Label _repositoryStatus, _repositoryMessage;
        private readonly Label _authenticationStatus, _authenticationMessage;
        private readonly Label _adminInfoStatus, _adminInfoMessage;
        private readonly Label _notificationStatus, _notificationMessage;
        /// <summary>
        /// Spans all three columns in the row after the four component rows.
        /// </summary>
        private readonly Label _countsLabel;

        public MainForm()
        {
            Text = "Newsfeed Platform Manager";
            ClientSize = new Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("Arial", 9F);

            _tabControl = new TabControl { Dock = DockStyle.Fill };
            var statusTab = new TabPage("Status") { BackColor = Color.White };

            // Column widths: a fixed 190 pixels for the component title, a fixed 80 for the status
            // word, and the rest for the message.
            _statusPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, Padding = new Padding(15), AutoScroll = true };
            _statusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190F));
            _statusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            _statusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // The order matters because AddStatusRow takes the row index from the panel's control
            // count; these four calls fill rows 0 to 3, and the counts label goes in row 4.
            AddStatusRow("Newsfeed Repository", "_repository", out _repositoryStatus, out _repositoryMessage);
            AddStatusRow("Authentication Provider", "_authentication", out _authenticationStatus, out _authenticationMessage);
            AddStatusRow("Administrator Info", "_adminInfo", out _adminInfoStatus, out _adminInfoMessage);
            AddStatusRow("Notification Server", "_notification", out _notificationStatus, out _notificationMessage);
            _countsLabel = new Label { Name = "_countsLabel", AutoSize = true, Font = new Font("Arial", 10F, FontStyle.Bold), Margin = new Padding(3, 15, 3, 3) };
            _statusPanel.Controls.Add(_countsLabel, 0, 4);
            _statusPanel.SetColumnSpan(_countsLabel, 3);
            statusTab.Controls.Add(_statusPanel);
            _tabControl.TabPages.Add(statusTab);

            AddTab("Repository", new RepositoryPage());
            AddTab("Authentication Provider", new AuthenticationProviderPage());
            AddTab("Notification Server", new NotificationsProviderPage());
            AddTab("Administrator", new AdministratorPage());
            AddTab("Grooming", new GroomingPage());
            AddTab("Applications and Users", new ApplicationsUsersPage());
            Controls.Add(_tabControl);

            var model = ApplicationModel.Default;
            // Each handler reads the model's properties when the event fires rather than using the
            // event arguments.
            model.PulseRepositoryStatusChanged += (s, e) => ShowStatus(_repositoryStatus, _repositoryMessage, model.PulseRepositoryStatus, model.PulseRepositoryStatusMessage);
            model.PulseAuthenticationProviderStatusChanged += (s, e) => ShowStatus(_authenticationStatus, _authenticationMessage, model.PulseAuthenticationProviderStatus, model.PulseAuthenticationProviderStatusMessage);
            model.PulseAdminInfoStatusChanged += (s, e) => ShowStatus(_adminInfoStatus, _adminInfoMessage, model.PulseAdminInfoStatus, model.PulseAdminInfoStatusMessage);
            model.PulseNotificationProviderStatusChanged += (s, e) => ShowStatus(_notificationStatus, _notificationMessage, model.PulseNotificationProviderStatus, model.PulseNotificationProviderStatusMessage);
            model.PulseCountsChanged += (s, e) => ShowCounts();
            // Initial fill, using the values the model holds now.
            ShowStatus(_repositoryStatus, _repositoryMessage, model.PulseRepositoryStatus, model.PulseRepositoryStatusMessage);
            ShowStatus(_authenticationStatus, _authenticationMessage, model.PulseAuthenticationProviderStatus, model.PulseAuthenticationProviderStatusMessage);
            ShowStatus(_adminInfoStatus, _adminInfoMessage, model.PulseAdminInfoStatus, model.PulseAdminInfoStatusMessage);
            ShowStatus(_notificationStatus, _notificationMessage, model.PulseNotificationProviderStatus, model.PulseNotificationProviderStatusMessage);
            ShowCounts();
        }

        /// <summary>
        /// Navigates to a given tab page.
        /// </summary>
        public void SelectTab(TabPage page)
        {
            _tabControl.SelectedTab = page;
        }

        private void AddTab(string text, Control page)
        {
            var tab = new TabPage(text) { BackColor = Color.White };
            // Names each page control after its class, for example "GroomingPage", and docks it so
            // it fills the tab.
            page.Name = page.GetType().Name;
            page.Dock = DockStyle.Fill;
            tab.Controls.Add(page);
            _tabControl.TabPages.Add(tab);
        }

        private void AddStatusRow(string component, string name, out Label status, out Label message)
        {
            // Every row adds exactly three controls, so count / 3 gives the next free row; after
            // two rows, 6 / 3 = 2. This holds only while every control in the panel came from this
            // method.
            int row = _statusPanel.Controls.Count / 3;
            // The title is drawn in a fixed orange, RGB 228, 108, 10.
            var title = new Label { Text = component, AutoSize = true, Font = new Font("Arial", 11F), ForeColor = Color.FromArgb(228, 108, 10), Margin = new Padding(3, 8, 3, 8) };
            status = new Label { Name = name + "Status", AutoSize = true, Font = new Font("Arial", 10F, FontStyle.Bold), Margin = new Padding(3, 9, 3, 8) };
            // A maximum width of 430 with height 0 makes a long message wrap at 430 pixels and
            // grow downward.
            message = new Label { Name = name + "Message", AutoSize = true, MaximumSize = new Size(430, 0), Margin = new Padding(3, 9, 3, 8) };
            _statusPanel.Controls.Add(title, 0, row);
            _statusPanel.Controls.Add(status, 1, row);
            _statusPanel.Controls.Add(message, 2, row);
        }

        private static void ShowStatus(Label status, Label message, ComponentStatus value, string text)
        {
            // Shows the enum name, for example "Good".
            status.Text = value.ToString();
            // Good is green, Warning dark orange, Critical red, and any other value gray.
            status.ForeColor = value == ComponentStatus.Good ? Color.Green
                : value == ComponentStatus.Warning ? Color.DarkOrange
                : value == ComponentStatus.Critical ? Color.Red : Color.Gray;
            // Shows only the first line, so "Timeout\nat ..." becomes "Timeout"; a null text
            // leaves the label empty.
            message.Text = text?.Split('\n')[0];
        }

        private void ShowCounts()
        {
            var model = ApplicationModel.Default;
            // For example, with 3 applications and 12 users this shows "Applications: 3     Users:
            // 12".
            _countsLabel.Text = String.Format("Applications: {0}     Users: {1}", model.PulseApplicationCount, model.PulseUserCount);
        }
    }
}

// Example host of the Newsfeed plug-in views.
//   usage: mono Melretro.Newsfeed.Plugins.Example.exe [platform endpoint] [application name] [last login e-mail]
//   (the endpoint defaults to tcp://127.0.0.1:5167, where the platform-service replacement listens by
//   default; the application name is this host's application as registered with the platform)
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melretro.Newsfeed.Plugins.Example
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string endpoint = args.Length > 0 ? args[0] : "tcp://127.0.0.1:5167";
            string applicationName = args.Length > 1 ? args[1] : null;
            string lastLoginAccount = args.Length > 2 ? args[2] : null;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new HostForm(endpoint, applicationName, lastLoginAccount));
        }
    }

    /// <summary>
    /// A window with the plug-in's current view, and buttons for the account pages and their help.
    /// </summary>
    class HostForm : Form
    {
        private readonly Panel _viewPanel = new Panel { Dock = DockStyle.Fill };
        private readonly ToolStripButton _accountButton = new ToolStripButton("My Account Settings") { Enabled = false };
        private readonly ToolStripButton _notificationsButton = new ToolStripButton("My Notification Settings") { Enabled = false };
        private readonly ToolStripButton _refreshButton = new ToolStripButton("Refresh");
        private readonly ToolStripButton _helpButton = new ToolStripButton("Help");
        private readonly ToolStripStatusLabel _statusLabel = new ToolStripStatusLabel("Not logged in");

        public HostForm(string endpoint, string applicationName, string lastLoginAccount)
        {
            Text = "Newsfeed plug-in views";
            ClientSize = new Size(920, 760);

            var toolStrip = new ToolStrip();
            toolStrip.Items.AddRange(new ToolStripItem[] { _accountButton, _notificationsButton, new ToolStripSeparator(), _refreshButton, _helpButton });
            var statusStrip = new StatusStrip();
            statusStrip.Items.Add(_statusLabel);
            Controls.Add(_viewPanel);
            Controls.Add(toolStrip);
            Controls.Add(statusStrip);

            var controller = PulseController.Default;
            controller.ViewChanged += (sender, e) =>
            {
                // Disposing the replaced view takes it out of the panel and cancels its refresh.
                while (_viewPanel.Controls.Count > 0)
                    _viewPanel.Controls[0].Dispose();
                _viewPanel.Controls.Add(e.View);
            };
            controller.LoggedIn += (sender, e) =>
            {
                _statusLabel.Text = "Logged in as " + e.EmailAddress;
                _accountButton.Enabled = _notificationsButton.Enabled = true;
                controller.ShowView(PulseViewType.MyAccountSettings);
            };
            controller.MoreInfoRequested += (sender, e) =>
                MessageBox.Show(this, "Start the Newsfeed platform service and give its endpoint as this program's first argument.", Text);
            controller.ApplicationActionRequested += (sender, e) =>
            {
                if (e.Action == "ShowHelp")
                    MessageBox.Show(this, "Help topic: " + e.Argument, Text);
            };
            _accountButton.Click += (sender, e) => controller.ShowView(PulseViewType.MyAccountSettings);
            _notificationsButton.Click += (sender, e) => controller.ShowView(PulseViewType.MyNotificationSettings);
            _refreshButton.Click += (sender, e) => controller.RefreshView();
            _helpButton.Click += (sender, e) => controller.ShowHelp();

            controller.Initialize(endpoint, applicationName, lastLoginAccount);
            controller.ShowView(PulseViewType.ActionRequired);
        }
    }
}

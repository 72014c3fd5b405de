/*
 * Exercises the plug-in's views inside the fixture's host window: account and notification
 * settings, the welcome view's log in and help links, refused and unreachable log-ins, and a
 * settings view for an unknown user. Most tests reset the plug-in with Start, sometimes log in
 * directly through PulseController, show a view, and then read control texts by name through Ui.
 * Button presses are posted so that the message boxes they open can be answered. Configuration
 * opens a remoting proxy to the service's configuration endpoint, letting a test change the mail
 * server settings underneath a view.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.Core.Interface;
using Melretro.Newsfeed.Plugins.UI.Controls;
using Xunit;

namespace Melretro.Newsfeed.Plugins.Tests
{
    public class PluginViewsTests : IClassFixture<PluginFixture>
    {
        private readonly PluginFixture _host;

        public PluginViewsTests(PluginFixture host)
        {
            _host = host;
        }

        private void LogIn(string emailAddress)
        {
            // Starts with no remembered account and logs in through the controller directly,
            // skipping the welcome view's button.
            _host.Start(null);
            _host.Ui(() => PulseController.Default.LogIn(emailAddress, true));
        }

        private void Click(string buttonName)
        {
            var button = _host.Find<Button>(buttonName);
            // The button is found first and only the click is posted, so the test returns while
            // any box the click opens stays up.
            _host.Post(() => button.PerformClick());
        }

        private string Text(string name) => _host.Ui(() => _host.Find<Control>(name).Text);

        private static IPulseConfigurationService Configuration()
        {
            // The client channel is registered only once, because registering a second channel
            // under the same name throws.
            if (ChannelServices.GetChannel("tcp") == null)
                ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            // The object URI is the endpoint followed by the interface's full name.
            return (IPulseConfigurationService)Activator.GetObject(typeof(IPulseConfigurationService), PluginFixture.Endpoint + "/" + typeof(IPulseConfigurationService).FullName);
        }

        [Fact]
        public void P1_AccountSettingsView_ShowsTheAccountAndNotificationPagesWithTheirHelp()
        {
            LogIn("anna@example.com");

            _host.Ui(() => PulseController.Default.ShowView(PulseViewType.MyAccountSettings));
            Assert.Equal("My Account Settings", Text("_titleLabel"));
            Assert.Equal("anna@example.com", Text("_emailLabel"));
            Assert.Equal("Anna Berg", Text("_displayNameLabel"));
            _host.Ui(() => PulseController.Default.ShowHelp());

            _host.Ui(() => PulseController.Default.ShowView(PulseViewType.MyNotificationSettings));
            Assert.Equal("My Notification Settings", Text("_titleLabel"));
            Assert.Equal("anna@example.com", Text("_emailLabel"));
            _host.Ui(() => PulseController.Default.ShowHelp());

            // The host records each ShowHelp as an action. Exactly these two help topics must be
            // recorded, in the order they were shown.
            Assert.Equal(new[] { "ShowHelp:Change Account Settings.htm", "ShowHelp:Change Notification Settings.htm" },
                _host.Actions.Select(a => a.Action + ":" + a.Argument));
        }

        [Fact]
        public void P2_NotificationSettings_LoadsChecksTheMailServerTogglesAndSaves()
        {
            LogIn("anna@example.com");
            // Clearing the mail server configuration makes the view warn that emails cannot be
            // sent.
            Configuration().SetSmtpConfiguration(null);
            _host.Ui(() => PulseController.Default.ShowView(PulseViewType.MyNotificationSettings));
            _host.WaitFor(() => _host.Find<Control>("_mainTableLayoutPanel").Enabled, "the settings to load");
            _host.WaitFor(() => Text("emailSeperatorLabel").Contains("cannot be sent yet"), "the mail server warning");
            // The grown warning row grows the page with its table, so the view scrolls to all of it, Save included.
            Assert.Equal(_host.Ui(() => _host.Find<Control>("_mainTableLayoutPanel").Bottom), _host.Ui(() => _host.Find<Control>("NotificationSettings").Height));

            var likes = _host.Find<CheckBox>("_likesCheckBox");
            var save = _host.Find<Button>("_changeSettingsButton");
            // The likes box loads checked, and Save starts disabled because nothing has changed
            // yet.
            Assert.True(_host.Ui(() => likes.Checked));
            Assert.False(_host.Ui(() => save.Enabled));

            // Save is offered only while the boxes differ from the loaded settings.
            _host.Ui(() => likes.Checked = false);
            Assert.True(_host.Ui(() => save.Enabled));
            _host.Ui(() => likes.Checked = true);
            Assert.False(_host.Ui(() => save.Enabled));
            // Left unchecked: this is the change the save stores and the final page must show.
            _host.Ui(() => likes.Checked = false);

            Click("_changeSettingsButton");
            Assert.Equal("Your notification settings have been updated.", _host.Answer());
            // After the save the page reloads. The wait needs the panel enabled again and Save
            // disabled, since the boxes now match what was stored.
            _host.WaitFor(() => _host.Find<Control>("_mainTableLayoutPanel").Enabled && !save.Enabled, "the settings to reload");

            // A mail server set in the Platform Manager clears the warning on refresh.
            Configuration().SetSmtpConfiguration(new SmtpConfiguration { SmtpServer = "127.0.0.1", SmtpServerPort = 25, SenderAddress = "newsfeed@example.com" });
            _host.Ui(() => PulseController.Default.RefreshView());
            _host.WaitFor(() => Text("emailSeperatorLabel") == "", "the warning to clear");

            // The saved choice is what a new page loads.
            _host.Ui(() => PulseController.Default.ShowView(PulseViewType.MyNotificationSettings));
            _host.WaitFor(() => _host.Find<Control>("_mainTableLayoutPanel").Enabled, "the settings to load again");
            Assert.False(_host.Ui(() => _host.Find<CheckBox>("_likesCheckBox").Checked));
            // The mentions box was never touched, so it keeps its loaded, checked value.
            Assert.True(_host.Ui(() => _host.Find<CheckBox>("_mentionsCheckBox").Checked));
        }

        [Fact]
        public void P3_ActionRequiredView_LogsInWithTheLastAccountAndOffersHelpOtherwise()
        {
            // With a remembered account the welcome view offers Log In for that address, and
            // clicking it must raise LoggedIn for the same address.
            _host.Start("anna@example.com");
            Assert.Equal("Log In", Text("_actionButton"));
            Assert.Equal("anna@example.com", Text("_lastLoginLabel"));
            Click("_actionButton");
            _host.WaitFor(() => _host.LogIns.Contains("anna@example.com"), "the log in");

            _host.Start(null);
            // Without a remembered account the button is hidden, and only the help links remain.
            Assert.False(_host.Ui(() => _host.Find<Control>("_actionButton").Visible));
            foreach (var link in new[] { "_newsfeedRequirementsLink", "_newsfeedInstallLink" })
            {
                var label = _host.Find<LinkLabel>(link);
                // LinkLabel has no public way to raise a click, so the protected OnLinkClicked is
                // invoked by reflection with the label's first link.
                _host.Ui(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) }));
            }
            // Each link's help topic is recorded as an action argument, in click order.
            Assert.Equal(new[] { "SQLdm Mobile Requirements.htm", "Install SQLdm Mobile.htm" }, _host.Actions.Select(a => a.Argument));
        }

        [Fact]
        public void LogIn_ClickedAgainWhileSigningIn_LogsInOnce()
        {
            _host.Start("anna@example.com");
            var button = _host.Find<Button>("_actionButton");
            // The second click comes before the first sign-in can finish; the first one is cancelled.
            _host.Post(() => { button.PerformClick(); button.PerformClick(); });
            _host.WaitFor(() => _host.LogIns.Count > 0, "the log in");
            // A duplicate log in could still arrive after the first one, so the test waits a
            // further second before requiring exactly one.
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(new[] { "anna@example.com" }, _host.Ui(() => _host.LogIns.ToArray()));
        }

        /// <summary>
        /// Each case pairs an account with the opening words of the message refusing it. The
        /// accounts' states come from the fixture's data file.
        /// </summary>
        [Theory]
        [InlineData("not an address", "The specified email address is invalid.")]
        [InlineData("nobody@example.com", "A Newsfeed account could not be found")]
        [InlineData("carl@example.com", "The specified Newsfeed account has been disabled.")]
        [InlineData("dora@example.com", "The specified Newsfeed account has not been linked to this application.")]
        public void LogIn_IsRefusedForAccountsThatCannotSignIn(string account, string message)
        {
            _host.Start(account);
            Click("_actionButton");
            Assert.StartsWith(message, _host.Answer());
            Assert.Empty(_host.LogIns);
        }

        [Fact]
        public void LogIn_ShowsTheUnavailableViewWhenThePlatformCannotBeReached()
        {
            // No service listens on Port + 1, so the log in cannot connect and the plug-in must
            // switch to the unavailable view.
            _host.Start("anna@example.com", "tcp://127.0.0.1:" + (PluginFixture.Port + 1));
            Click("_actionButton");
            _host.WaitFor(() => _host.Views.Contains(PulseViewType.PulseUnavailable), "the unavailable view");
            Assert.Empty(_host.LogIns);
        }

        [Fact]
        public void NotificationSettings_OfAnUnknownUserStayDisabledAndCleared()
        {
            _host.Start(null);
            // The view is built for a user id that the data file does not define.
            var settings = _host.Ui(() => new NotificationSettings(99999));
            _host.Ui(() => _host.Form.Controls[0].Controls.Add(settings));
            Assert.Equal("No email address found", Text("_emailLabel"));
            // The load completes with no settings: every box is cleared and the panel stays disabled.
            var worker = (System.ComponentModel.BackgroundWorker)typeof(NotificationSettings).GetField("_initializeWorker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings);
            _host.WaitFor(() => !worker.IsBusy, "the load");
            // One combined check: the panel must still be disabled and both boxes unchecked.
            Assert.False(_host.Ui(() => _host.Find<Control>("_mainTableLayoutPanel").Enabled || _host.Find<CheckBox>("_emailCheckBox").Checked || _host.Find<CheckBox>("_likesCheckBox").Checked));
        }
    }
}

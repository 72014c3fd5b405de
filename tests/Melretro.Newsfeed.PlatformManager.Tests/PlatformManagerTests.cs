/*
 * Hosts the Platform Manager window tests on a class fixture and holds the helpers the partial
 * class shares. Click presses a button without waiting for the modal box it may open. ShowPage
 * selects a page's tab. ConfigureRepository points the controller at a local repository and waits
 * for Good. EditState rewrites the persisted configuration file directly.
 * ApplicationController.Default and ApplicationModel.Default are shared by every test in the
 * class, so most tests first configure the repository to start from a known state. The tests check
 * component statuses and counts, how a bad repository leaves the other statuses Unknown, two
 * configuration pages, and a focus-drawing filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Melretro.Newsfeed.Core.Configuration;
using Melretro.Newsfeed.Core.Database;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.PlatformManager.Dialogs;
using Melretro.Newsfeed.Shared.DataModel;
using Xunit;

namespace Melretro.Newsfeed.PlatformManager.Tests
{
    public partial class PlatformManagerTests : IClassFixture<PlatformFixture>
    {
        private readonly PlatformFixture _pm;
        private static ApplicationController Controller => ApplicationController.Default;
        private static ApplicationModel Model => ApplicationModel.Default;

        public PlatformManagerTests(PlatformFixture fixture) { _pm = fixture; }

        /// <summary>
        /// The press is posted so this call returns while a modal box opened by the click is still
        /// up, letting the test answer it next.
        /// </summary>
        private void Click(Control page, string button) => _pm.Post(() => _pm.Find<Button>(page, button).PerformClick());

        /// <summary>Finds a page by name and shows its tab.</summary>
        private Control ShowPage(string name)
        {
            // Pages are found by control name anywhere on the form. The cast assumes each page
            // sits directly inside a TabPage.
            var page = _pm.Find<Control>(_pm.Form, name);
            _pm.Ui(() => _pm.Form.SelectTab((TabPage)page.Parent));
            return page;
        }

        private void ConfigureRepository()
        {
            // Every test starts from this local data source and catalog. Waiting for Good ensures
            // the status check has finished before the test continues.
            _pm.Ui(() => Controller.SetPulseRepositoryConnection(new PulseConnectionString { DataSource = "127.0.0.1", InitialCatalog = "NewsfeedRepository" }));
            _pm.WaitFor(() => Model.PulseRepositoryStatus == ComponentStatus.Good, "a good repository");
        }

        private void EditState(Action<PlatformConfiguration> edit)
        {
            // Works on configuration.xml in the fixture's state directory: the whole file is read,
            // edited in memory and written back.
            var file = Path.Combine(_pm.StateDirectory, "configuration.xml");
            var serializer = new XmlSerializer(typeof(PlatformConfiguration));
            PlatformConfiguration state;
            // The read stream is closed before File.Create reopens and truncates the same file for
            // writing.
            using (var stream = File.OpenRead(file)) state = (PlatformConfiguration)serializer.Deserialize(stream);
            edit(state);
            using (var stream = File.Create(file)) serializer.Serialize(stream, state);
        }

        [Fact]
        public void M1_MainFormShowsEachComponentStatusAndTheCounts()
        {
            // A bare listener on 15120 makes the provider address reachable. It accepts
            // connections but never answers.
            var provider = new TcpListener(IPAddress.Loopback, 15120);
            provider.Start();
            try
            {
                ConfigureRepository();
                _pm.Ui(() =>
                {
                    // All three settings are made in one UI call and the statuses are refreshed
                    // once afterwards, so the wait below can see all four rows turn Good together.
                    Controller.SetPulseAuthenticationProvider(new Uri("tcp://127.0.0.1:15120/"), false);
                    Controller.SetPulseAdminInfo(new AdminInfo { Name = "Ann", Email = "ann@example.com", Phone = "555" }, false);
                    Controller.SetPulseNotificationInfo(new SmtpConfiguration { SmtpServer = "127.0.0.1", SmtpServerPort = 25, LoginTimeout = 90 }, false);
                    Controller.UpdateComponentStatus();
                });
                string[] labels = { "_repositoryStatus", "_authenticationStatus", "_adminInfoStatus", "_notificationStatus" };
                // Passes only when every one of the four labels reads Good at the same poll.
                _pm.WaitFor(() => Array.TrueForAll(labels, l => _pm.Find<Label>(_pm.Form, l).Text == "Good"), "four good statuses");
                _pm.WaitFor(() => _pm.Find<Label>(_pm.Form, "_countsLabel").Text == "Applications: 2     Users: 3", "the counts");
                Assert.Equal("Administrator contact information is complete.", _pm.Ui(() => _pm.Find<Label>(_pm.Form, "_adminInfoMessage").Text));

                // An unreachable provider is Critical, and its row shows only the message's first line.
                provider.Stop();
                // Once the listener is stopped the port is closed, and a fresh status update is
                // needed before the row reflects it.
                _pm.Ui(() => Controller.UpdateComponentStatus());
                _pm.WaitFor(() => _pm.Find<Label>(_pm.Form, "_authenticationStatus").Text == "Critical", "a critical provider");
                Assert.Equal("The Authentication Provider status is critical.", _pm.Ui(() => _pm.Find<Label>(_pm.Form, "_authenticationMessage").Text));
            }
            finally { provider.Stop(); }
        }

        [Fact]
        public void RepositoryThatIsNotGood_LeavesTheOtherComponentsUnknown()
        {
            ConfigureRepository();
            // Only the first registration's host is altered. The Critical message must then name
            // OTHERHOST in parentheses.
            EditState(s => s.Registrations[0].RegisteredService = "OTHERHOST");
            _pm.Ui(() => Controller.UpdateComponentStatus());
            _pm.WaitFor(() => Model.PulseRepositoryStatus == ComponentStatus.Critical, "a critical repository");
            Assert.Contains("(OTHERHOST)", Model.PulseRepositoryStatusMessage);
            // A repository that is not Good leaves the other three components Unknown rather than
            // checked.
            AssertOthersUnknown();

            _pm.Ui(() => Controller.SetPulseRepositoryConnection(null));
            _pm.WaitFor(() => Model.PulseRepositoryStatus == ComponentStatus.Warning, "a repository needing configuration");
            Assert.Equal("The Newsfeed Repository requires configuration.", Model.PulseRepositoryStatusMessage);
            AssertOthersUnknown();
            // The counts are polled rather than asserted, since they may settle after the status
            // change is seen.
            _pm.WaitFor(() => Model.PulseApplicationCount == 0 && Model.PulseUserCount == 0, "zero counts");
        }

        [Fact]
        public void ARepositoryCheckThatFailsAfterANewerSave_LeavesTheNewerStatus()
        {
            // Starting from Warning means every status change recorded below comes from the two
            // saves.
            _pm.Ui(() => Controller.SetPulseRepositoryConnection(null));
            _pm.WaitFor(() => Model.PulseRepositoryStatus == ComponentStatus.Warning, "a repository needing configuration");
            var statuses = new List<ComponentStatus>();
            // Records the status each time the change event fires, capturing the whole sequence
            // and not just the final value.
            EventHandler record = (s, e) => statuses.Add(Model.PulseRepositoryStatus);
            _pm.Ui(() =>
            {
                Model.PulseRepositoryStatusChanged += record;
                // The first server name resolves nowhere; its check fails before the second save replaces it.
                Controller.SetPulseRepositoryConnection(new PulseConnectionString { DataSource = "nosuchserver.invalid", InitialCatalog = "NewsfeedRepository" });
                // Both saves run in one UI call with a two-second pause between them, so the
                // second save is made while the first check, against a name that resolves nowhere,
                // may still be running.
                Thread.Sleep(2000);
                Controller.SetPulseRepositoryConnection(new PulseConnectionString { DataSource = "127.0.0.1", InitialCatalog = "NewsfeedRepository" });
            });
            try
            {
                _pm.WaitFor(() => Model.PulseRepositoryStatus == ComponentStatus.Good, "a good repository");
                // Exactly one change, to Good, is allowed: the failing first check must not
                // publish its result over the newer save.
                Assert.Equal(new[] { ComponentStatus.Good }, _pm.Ui(() => statuses.ToArray()));
            }
            finally { _pm.Ui(() => Model.PulseRepositoryStatusChanged -= record); }
        }

        /// <summary>
        /// Asserts without waiting, so each caller first waits for the repository status that
        /// should leave these Unknown.
        /// </summary>
        private void AssertOthersUnknown()
        {
            Assert.Equal(ComponentStatus.Unknown, Model.PulseAuthenticationProviderStatus);
            Assert.Equal(ComponentStatus.Unknown, Model.PulseAdminInfoStatus);
            Assert.Equal(ComponentStatus.Unknown, Model.PulseNotificationProviderStatus);
        }

        [Fact]
        public void AdminInfoNeedsAllThreeFields_AndTheNotificationServerNeedsAServerName()
        {
            ConfigureRepository();
            // An empty phone alone makes the contact incomplete and gives Warning; filling it in
            // gives Good.
            _pm.Ui(() => Controller.SetPulseAdminInfo(new AdminInfo { Name = "Ann", Email = "ann@example.com", Phone = "" }));
            _pm.WaitFor(() => Model.PulseAdminInfoStatus == ComponentStatus.Warning, "an admin info warning");
            _pm.Ui(() => Controller.SetPulseAdminInfo(new AdminInfo { Name = "Ann", Email = "ann@example.com", Phone = "555" }));
            _pm.WaitFor(() => Model.PulseAdminInfoStatus == ComponentStatus.Good, "good admin info");

            // Likewise, an empty SMTP server name gives Warning, while any non-empty name, such as
            // mail, gives Good.
            _pm.Ui(() => Controller.SetPulseNotificationProvider(new SmtpConfiguration { SmtpServer = "", SmtpServerPort = 25, LoginTimeout = 90 }));
            _pm.WaitFor(() => Model.PulseNotificationProviderStatus == ComponentStatus.Warning, "a notification server warning");
            _pm.Ui(() => Controller.SetPulseNotificationProvider(new SmtpConfiguration { SmtpServer = "mail", SmtpServerPort = 25, LoginTimeout = 90 }));
            _pm.WaitFor(() => Model.PulseNotificationProviderStatus == ComponentStatus.Good, "a good notification server");
        }

        [Fact]
        public void M2_AuthenticationProviderPage_TestsAndSaves_AndReportsAClosedPort()
        {
            ConfigureRepository();
            var page = ShowPage("AuthenticationProviderPage");
            _pm.WaitFor(() => _pm.Find<Panel>(page, "_contentPanel").Enabled, "the page to load");
            // The listener on 15121 lets the connection test succeed. It is stopped before the
            // closed-port case below.
            var provider = new TcpListener(IPAddress.Loopback, 15121);
            provider.Start();
            try
            {
                _pm.Ui(() =>
                {
                    _pm.Find<UltraTextEditor>(page, "_machineTextBox").Text = "127.0.0.1";
                    _pm.Find<UltraNumericEditor>(page, "_portEditor").Value = 15121;
                });
                Click(page, "_testButton");
                // A successful test asks a Yes or No question. Yes leads straight to the save
                // confirmation answered on the next line.
                Assert.StartsWith("The Authentication Provider connection test was successful!", _pm.Answer(DialogResult.Yes));
                Assert.Equal("The Authentication Provider configuration has been saved.", _pm.Answer(DialogResult.OK));
            }
            finally { provider.Stop(); }
            // The provider is stored as a tcp URI built from the machine name and port.
            Assert.Equal(new Uri("tcp://127.0.0.1:15121/"), Controller.GetPulseAuthenticationProvider());

            // Nothing listens on 15122. The failed test's message must name both the host and the
            // port, and is checked by prefix and fragment only.
            _pm.Ui(() => _pm.Find<UltraNumericEditor>(page, "_portEditor").Value = 15122);
            Click(page, "_testButton");
            var message = _pm.Answer(DialogResult.OK);
            Assert.StartsWith("Although the SQLdm Mobile & Newsfeed Service successfully contacted 127.0.0.1,", message);
            Assert.Contains("port 15122 is being used", message);
        }

        [Fact]
        public void M3_NotificationServerPage_SendsATestEmailAndSaves_AndRefusesAnEmptyServer()
        {
            ConfigureRepository();
            var page = ShowPage("NotificationsProviderPage");
            _pm.WaitFor(() => _pm.Find<Panel>(page, "_contentPanel").Enabled, "the page to load");
            // The one-message SMTP server starts listening before the send, so the page's mail has
            // somewhere to go.
            var sink = new SmtpSink(15130);
            _pm.Ui(() =>
            {
                _pm.Find<UltraTextEditor>(page, "_serverTextBox").Text = "127.0.0.1";
                _pm.Find<UltraNumericEditor>(page, "_serverPortEditor").Value = 15130;
                // Moving the slider to 120 must update both the numeric editor and the label, as
                // checked below. The expected label text ends in a space.
                _pm.Find<TrackBar>(page, "_timeoutSlider").Value = 120;
                _pm.Find<UltraTextEditor>(page, "_senderNameTextbox").Text = "Newsfeed";
                _pm.Find<UltraTextEditor>(page, "_senderEmailTextbox").Text = "newsfeed@example.com";
            });
            Assert.Equal(120, _pm.Ui(() => _pm.Find<UltraNumericEditor>(page, "_timeoutEditor").Value));
            Assert.Equal("2 minutes ", _pm.Ui(() => _pm.Find<Label>(page, "_timeoutLabel").Text));

            Click(page, "_testButton");
            // The test button opens a dialog form rather than a message box, so the test waits for
            // that form and fills in its recipient.
            var dialog = _pm.WaitForForm<SmtpTestDialog>();
            _pm.Ui(() => _pm.Find<UltraTextEditor>(dialog, "_toTextbox").Text = "admin@example.com");
            Click(dialog, "_sendButton");
            Assert.StartsWith("A test email was successfully sent!", _pm.Answer(DialogResult.Yes));
            Assert.Equal("The Notification Server configuration has been saved.", _pm.Answer(DialogResult.OK));
            // Received blocks until the SMTP conversation ends. The raw log is then searched for
            // envelope and body lines.
            var mail = sink.Received();
            Assert.Contains("MAIL FROM:<newsfeed@example.com>", mail);
            Assert.Contains("RCPT TO:<admin@example.com>", mail);
            Assert.Contains("Subject: Newsfeed Notification Server Test", mail);
            Assert.Contains("It worked!", mail);

            var saved = Controller.GetPulseNotificationProvider();
            // The 120 set through the slider comes back as LoginTimeout.
            Assert.Equal(new object[] { "127.0.0.1", 15130, 120, "newsfeed@example.com" }, new object[] { saved.SmtpServer, saved.SmtpServerPort, saved.LoginTimeout, saved.SenderAddress });

            // An emptied server must be refused on save, leaving the stored server unchanged.
            _pm.Ui(() => _pm.Find<UltraTextEditor>(page, "_serverTextBox").Text = "");
            Click(page, "_saveButton");
            Assert.Equal("Please specify a server address for the Notification Server.", _pm.Answer(DialogResult.OK));
            Assert.Equal("127.0.0.1", Controller.GetPulseNotificationProvider().SmtpServer);
        }

        [Fact]
        public void TheFocusRectangleFilter_TakesOverTheFocusRectanglesDrawing()
        {
            var filter = new Objects.HideFocusRectangleDrawFilter();
            var drawParams = new UIElementDrawParams();
            // Masking with BeforeDrawFocus isolates that one flag, so other requested phases do
            // not affect the comparison. Returning true from DrawElement for the phase is how the
            // filter takes over the focus drawing.
            Assert.Equal(DrawPhase.BeforeDrawFocus, filter.GetPhasesToFilter(ref drawParams) & DrawPhase.BeforeDrawFocus);
            Assert.True(filter.DrawElement(DrawPhase.BeforeDrawFocus, ref drawParams));
        }

        /// <summary>A one-message SMTP server on 127.0.0.1 that records the conversation.</summary>
        private sealed class SmtpSink
        {
            /// <summary>
            /// Written only by the sink's thread. Received reads it after Join, which orders every
            /// write before the read.
            /// </summary>
            private readonly StringBuilder _log = new StringBuilder();
            private readonly Thread _thread;

            public SmtpSink(int port)
            {
                // Listening starts in the constructor, before it returns, so a connection made
                // right after construction is queued rather than refused.
                var listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                // Serves a single client: it answers each command line, logs every line it reads,
                // and stops listening when the conversation ends.
                _thread = new Thread(() =>
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream()))
                    using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        // The greeting is sent first, because an SMTP client waits for it before
                        // sending any command.
                        writer.WriteLine("220 sink");
                        bool data = false;
                        for (string line; (line = reader.ReadLine()) != null;)
                        {
                            _log.AppendLine(line);
                            // In data mode each line is logged but not answered until a lone dot
                            // ends the message, which is acknowledged with 250.
                            if (data) { if (line == ".") { data = false; writer.WriteLine("250 queued"); } continue; }
                            // Any command other than DATA or QUIT is accepted with 250, which
                            // covers the hello and envelope commands.
                            if (line.StartsWith("DATA")) { data = true; writer.WriteLine("354 go on"); }
                            else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                            else writer.WriteLine("250 ok");
                        }
                    }
                    listener.Stop();
                }) { IsBackground = true };
                _thread.Start();
            }

            public string Received()
            {
                // Waits up to 30 seconds for the conversation to end, and fails the test if it has
                // not.
                Assert.True(_thread.Join(30000), "The SMTP conversation did not end.");
                return _log.ToString();
            }
        }
    }
}

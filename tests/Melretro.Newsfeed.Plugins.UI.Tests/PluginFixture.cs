/*
 * Provides the plug-in tests with a running platform process and a host window, shared by all
 * tests in the class and torn down once. The constructor writes the data file and starts the
 * service under mono, passing the state and data paths as environment variables. It blocks until
 * the service prints Ready., then starts a single-threaded-apartment thread that runs the window's
 * message loop, and waits for the window to be shown. Tests reach the window only through Ui,
 * Post, Find, WaitFor and Answer, which marshal onto that thread. They read the recorded Views,
 * LogIns and Actions, which Start clears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Melretro.Newsfeed.PlatformManager.Dialogs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melretro.Newsfeed.Plugins.Tests
{
    /// <summary>
    /// Starts the platform-service replacement on 127.0.0.1:15400 with a fresh state and a data file
    /// naming the users and the hosting application, then runs a host window on its own UI thread that
    /// joins the plug-in as a host program does: it shows each view PulseController hands it and
    /// records the requests the views make of it.
    /// </summary>
    public sealed class PluginFixture : IDisposable
    {
        public const int Port = 15400;
        /// <summary>
        /// Must agree with Port. A test that needs an unreachable platform builds its own endpoint
        /// from Port + 1.
        /// </summary>
        public const string Endpoint = "tcp://127.0.0.1:15400";
        public const string ApplicationName = "SQLdm Test";
        /// <summary>
        /// The second user is disabled, and the third user's rights on the application's one server
        /// are Disabled. The log-in refusal tests depend on both.
        /// </summary>
        private const string Data = @"{
  ""Users"": [
    { ""Name"": ""anna@example.com"", ""ShortName"": ""anna"", ""FirstName"": ""Anna"", ""LastName"": ""Berg"", ""Title"": ""DBA"", ""Password"": ""pw"" },
    { ""Name"": ""carl@example.com"", ""ShortName"": ""carl"", ""Password"": ""pw"", ""Disabled"": true },
    { ""Name"": ""dora@example.com"", ""ShortName"": ""dora"", ""Password"": ""pw"" }
  ],
  ""Applications"": [
    { ""Name"": ""SQLdm Test"", ""Type"": ""SQLdm"", ""Servers"": [ { ""Id"": 1, ""Name"": ""SQL01"", ""Rights"": { ""dora@example.com"": ""Disabled"" } } ] }
  ]
}";
        /// <summary>
        /// A fresh, uniquely named directory for each fixture, so runs never share state. Dispose
        /// deletes it.
        /// </summary>
        public readonly string StateDirectory = Path.Combine(Path.GetTempPath(), "plugins-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process _service;
        private readonly Thread _uiThread;
        public Form Form;
        /// <summary>
        /// Filled on the UI thread by the controller's event handlers, and cleared by Start.
        /// </summary>
        public readonly List<ApplicationActionEventArgs> Actions = new List<ApplicationActionEventArgs>();
        public readonly List<PulseViewType> Views = new List<PulseViewType>();
        public readonly List<string> LogIns = new List<string>();

        public PluginFixture()
        {
            Directory.CreateDirectory(StateDirectory);
            File.WriteAllText(Path.Combine(StateDirectory, "data.json"), Data);
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PulsePlatformService.exe") + "\" " + Port)
            { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["PULSE_STATE_DIR"] = StateDirectory;
            start.EnvironmentVariables["PULSE_DATA_FILE"] = Path.Combine(StateDirectory, "data.json");
            _service = Process.Start(start);
            // Blocks until the service reports Ready., so no test connects before the service is
            // listening.
            while (_service.StandardOutput.ReadLine() != "Ready.") { }

            var shown = new ManualResetEventSlim();
            // The window and its message loop run on their own thread, leaving the test thread
            // free to drive it through Invoke.
            _uiThread = new Thread(() =>
            {
                Form = new Form { Width = 920, Height = 760 };
                var panel = new Panel { Dock = DockStyle.Fill };
                Form.Controls.Add(panel);
                var controller = PulseController.Default;
                // Each view change replaces the panel's content with the new view and records its
                // type.
                controller.ViewChanged += (s, e) => { panel.Controls.Clear(); panel.Controls.Add(e.View); Views.Add(e.ViewType); };
                controller.LoggedIn += (s, e) => LogIns.Add(e.EmailAddress);
                controller.ApplicationActionRequested += (s, e) => Actions.Add(e);
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            // The thread that runs a Windows Forms window must be in a single-threaded apartment.
            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.Start();
            // Waiting for Shown ensures Form is assigned and its handle exists before any Invoke
            // is made.
            Assert.True(shown.Wait(30000), "The host window did not open.");
        }

        /// <summary>Starts the plug-in afresh as the host does: nobody logged in, the welcome view shown.</summary>
        public void Start(string lastLoginAccount, string endpoint = Endpoint)
        {
            Ui(() =>
            {
                // The recordings are cleared inside the UI call, on the same thread that adds to
                // them, and before the controller is initialised.
                Actions.Clear();
                Views.Clear();
                LogIns.Clear();
                PulseController.Default.Initialize(endpoint, ApplicationName, lastLoginAccount);
                PulseController.Default.ShowView(PulseViewType.ActionRequired);
            });
        }

        /// <summary>
        /// Invoke blocks until the delegate has run on the window's thread, then returns its
        /// result.
        /// </summary>
        public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);
        public void Ui(Action action) => Form.Invoke(action);
        /// <summary>Runs an action that may open a modal dialog without waiting for it.</summary>
        public void Post(Action action) => Form.BeginInvoke(action);

        /// <summary>
        /// Searches the whole control tree. Single throws if the name is missing or appears more
        /// than once.
        /// </summary>
        public T Find<T>(string name) where T : Control => Ui(() => (T)Form.Controls.Find(name, true).Single());

        /// <summary>
        /// Polls the condition on the UI thread every 50 ms, and fails the test after 30 seconds.
        /// </summary>
        public void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!Ui(condition))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits for the next message box, closes it, and returns its message.</summary>
        public string Answer()
        {
            ApplicationMessageBox box = null;
            // The box is captured inside the wait, so every later step acts on that same instance.
            WaitFor(() => (box = Application.OpenForms.OfType<ApplicationMessageBox>().FirstOrDefault(f => f.Visible)) != null, "a message box");
            string message = Ui(() => box.Controls["_messageLabel"].Text);
            // Setting DialogResult on a modal form closes it. The wait below then confirms it has
            // left OpenForms before the message is returned.
            Ui(() => box.DialogResult = DialogResult.OK);
            WaitFor(() => !Application.OpenForms.OfType<ApplicationMessageBox>().Contains(box), "the message box to close");
            return message;
        }

        public void Dispose()
        {
            // Closing the window ends Application.Run and lets the UI thread finish. Only then is
            // the service killed and its state directory removed.
            Ui(() => Form.Close());
            _uiThread.Join(10000);
            _service.Kill();
            _service.WaitForExit();
            Directory.Delete(StateDirectory, true);
        }
    }
}

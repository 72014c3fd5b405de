/*
 * Starts the platform service as a child process under mono, pointing it at a fresh temporary
 * state folder with seeded data. It then opens the Platform Manager main window on its own STA
 * thread. Tests drive the window through Ui and Post, which hand work to that thread. WaitFor,
 * WaitForForm and Answer poll for windows and message boxes until they appear or close. Dispose
 * closes the window, stops the service and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Melretro.Newsfeed.PlatformManager.Dialogs;
using Melretro.Newsfeed.PlatformManager.Properties;
using Xunit;

namespace Melretro.Newsfeed.PlatformManager.Tests
{
    /// <summary>
    /// Starts the platform-service replacement on 127.0.0.1:15110 with a fresh state folder, then
    /// runs the Platform Manager's main window on its own UI thread as Program.Main does.
    /// </summary>
    public sealed class PlatformFixture : IDisposable
    {
        public const int Port = 15110;
        /// <summary>
        /// A new GUID-named folder per fixture, so runs never share service state.
        /// </summary>
        public readonly string StateDirectory = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process _service;
        private readonly Thread _uiThread;
        public MainForm Form;

        public PlatformFixture()
        {
            Directory.CreateDirectory(StateDirectory);
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PulsePlatformService.exe") + "\" " + Port)
            { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["PULSE_STATE_DIR"] = StateDirectory;
            // The platform starts with two monitoring applications and three users.
            File.WriteAllText(Path.Combine(StateDirectory, "data.json"), "{ 'Applications': [ { 'Name': 'SQLdm' }, { 'Name': 'SQLcm' } ], " +
                "'Users': [ { 'Name': 'ann@example.com' }, { 'Name': 'bob@example.com' }, { 'Name': 'cy@example.com' } ] }");
            start.EnvironmentVariables["PULSE_DATA_FILE"] = Path.Combine(StateDirectory, "data.json");
            _service = Process.Start(start);
            // Blocks until the service prints "Ready.", so the window is not opened before the
            // port is listening.
            while (_service.StandardOutput.ReadLine() != "Ready.") { }
            // Set before the window is created so the controller connects to this service.
            Settings.Default["PulsePlatformEndpoint"] = "tcp://127.0.0.1:" + Port;

            var shown = new ManualResetEventSlim();
            _uiThread = new Thread(() =>
            {
                Form = new MainForm();
                ApplicationController.Default.Initialize(Form);
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            // Windows Forms needs a single-threaded apartment for its windows and dialogs.
            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.Start();
            Assert.True(shown.Wait(30000), "The main window did not open.");
        }

        /// <summary>
        /// Invoke waits for the UI thread to run the delegate and returns its result. A modal
        /// dialog opened this way would block the caller, which is why Post exists.
        /// </summary>
        public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);
        public void Ui(Action action) => Form.Invoke(action);
        /// <summary>Runs an action that may open a modal dialog without waiting for it.</summary>
        public void Post(Action action) => Form.BeginInvoke(action);

        /// <summary>
        /// Searches child controls at every depth. Single throws unless exactly one control has the
        /// name.
        /// </summary>
        public T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        public void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            // The condition runs on the UI thread every 50 ms, and the assertion fails after 30
            // seconds.
            while (!Ui(condition))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public T WaitForForm<T>() where T : Form
        {
            T form = null;
            // Only a visible form counts, so a dialog that is created but not yet shown is not
            // returned.
            WaitFor(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null, typeof(T).Name);
            return form;
        }

        /// <summary>Waits for the next message box, answers it, and returns its message.</summary>
        public string Answer(DialogResult result)
        {
            var box = WaitForForm<ApplicationMessageBox>();
            string message = Ui(() => Find<Label>(box, "_messageLabel").Text);
            // Setting DialogResult on a modal dialog closes it and returns that result to whoever
            // opened it.
            Ui(() => box.DialogResult = result);
            WaitFor(() => !Application.OpenForms.OfType<ApplicationMessageBox>().Contains(box), "the message box to close");
            return message;
        }

        public void Dispose()
        {
            // Closing the main window ends Application.Run, which lets the UI thread finish before
            // the service is stopped.
            Ui(() => Form.Close());
            _uiThread.Join(10000);
            _service.Kill();
            _service.WaitForExit();
            Directory.Delete(StateDirectory, true);
        }
    }
}

using System;
using System.Windows.Forms;
using Melretro.Newsfeed.PlatformManager.Dialogs;
using TracerX;

namespace Melretro.Newsfeed.PlatformManager
{
    internal static class Program
    {
        private static readonly Logger Log = Logger.GetLogger("Program");

        /// <summary>
        /// Starts the Newsfeed Platform Manager: the main window, whose status the controller fills
        /// in from the Newsfeed platform service.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Logger.FileLogging.Open();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var mainForm = new MainForm();
            try
            {
                ApplicationController.Default.Initialize(mainForm);
            }
            catch (Exception ex)
            {
                // Without the platform service every component stays Unknown; the window still opens.
                Log.Error("The Newsfeed Platform service could not be reached.", ex);
                ApplicationMessageBox.ShowError(null, "The Newsfeed Platform service could not be reached. Verify that it is running and try again.", ex);
            }
            Application.Run(mainForm);
        }
    }
}

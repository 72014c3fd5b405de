using System;

namespace Melretro.Newsfeed.Plugins
{
    /// <summary>
    /// Helpers shared by the plug-in views.
    /// </summary>
    internal static class ApplicationHelper
    {
        /// <summary>
        /// The text of the value's Description attribute, or the value's name when it has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            return Melretro.Newsfeed.Core.Utilities.GetEnumDescription(value);
        }

        /// <summary>
        /// Help is the hosting application's: the topic is handed to it as a "ShowHelp" action, as the
        /// views' own help links do.
        /// </summary>
        public static void ShowHelpTopic(string topic)
        {
            PulseController.Default.SignalApplicationActionRequested(0, 0, "ShowHelp", topic);
        }
    }
}

using System.Globalization;
using System.Resources;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// The control's messages, kept in Strings.resx.
    /// </summary>
    internal static class SR
    {
        private static readonly ResourceManager _resources =
            new ResourceManager("Infragistics.Controls.Timelines.Strings", typeof(SR).Assembly);

        /// <summary>
        /// Returns the message of the current UI culture stored under <paramref name="name"/>, or
        /// the name itself when there is no such message.
        /// </summary>
        internal static string GetString(string name)
        {
            return _resources.GetString(name, CultureInfo.CurrentUICulture) ?? name;
        }
    }
}

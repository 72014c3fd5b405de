using System.Drawing;
using System.Reflection;

namespace Melretro.Newsfeed.PlatformManager.Properties
{
    /// <summary>
    /// The Platform Manager's strings and images (the images are embedded PNG files).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Authentication Provider endpoint: {0} is the machine name or IP, {1} the port.
        /// </summary>
        internal static string AuthenticationProviderUri { get { return "tcp://{0}:{1}/"; } }

        internal static Bitmap AuthProvider48 { get { return GetImage("AuthProvider48.png"); } }

        internal static Bitmap NotificationServer48 { get { return GetImage("NotificationServer48.png"); } }

        private static Bitmap GetImage(string name)
        {
            // The stream stays open for the bitmap's lifetime, as GDI+ reads from it lazily.
            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Melretro.Newsfeed.PlatformManager.Resources." + name));
        }
    }
}

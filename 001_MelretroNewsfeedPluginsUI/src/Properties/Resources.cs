namespace Melretro.Newsfeed.Plugins.Properties
{
    using System.Drawing;

    /// <summary>
    /// The images the views name. Each is a PNG embedded under Properties/Images (blank placeholders),
    /// read into a new Bitmap on every call, as a designer-made resource class does.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap BlueButtonBackground { get { return GetImage("BlueButtonBackground"); } }

        internal static Bitmap GeneralSettings16 { get { return GetImage("GeneralSettings16"); } }

        internal static Bitmap GreenButtonBackground { get { return GetImage("GreenButtonBackground"); } }

        internal static Bitmap Help16_2 { get { return GetImage("Help16_2"); } }

        internal static Bitmap NotificationSettings16 { get { return GetImage("NotificationSettings16"); } }

        private static Bitmap GetImage(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("Melretro.Newsfeed.Plugins.Properties.Images." + name + ".png"))
            {
                // Bitmap keeps reading its stream, so the image is copied before the stream closes.
                using (var image = new Bitmap(stream))
                {
                    return new Bitmap(image);
                }
            }
        }
    }
}

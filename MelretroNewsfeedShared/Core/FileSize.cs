using System;
using System.Globalization;

namespace Melretro.Newsfeed.Core
{
    /// <summary>
    /// A size in bytes, written in the largest unit that keeps it at 1 or more (e.g. "1.5 MB").
    /// </summary>
    public class FileSize
    {
        private static readonly string[] Units = { "bytes", "KB", "MB", "GB", "TB" };

        public decimal Bytes { get; set; }

        public string AsString(CultureInfo culture)
        {
            decimal value = Bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return String.Format(culture, unit == 0 ? "{0:#,##0} {1}" : "{0:#,##0.##} {1}", value, Units[unit]);
        }
    }
}

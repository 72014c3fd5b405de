using System;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// Date axes carry their values as doubles: the number of ticks of the DateTime.
    /// </summary>
    internal static class DateTimeHelper
    {
        /// <summary>
        /// Turns an axis value back into the date it stands for; values outside the DateTime range
        /// are clamped to it.
        /// </summary>
        internal static DateTime FromDouble(double value)
        {
            if (double.IsNaN(value) || value <= DateTime.MinValue.Ticks)
                return DateTime.MinValue;

            if (value >= DateTime.MaxValue.Ticks)
                return DateTime.MaxValue;

            return new DateTime((long)value);
        }
    }
}

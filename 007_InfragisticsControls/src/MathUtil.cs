using System;

namespace Infragistics.Controls
{
	/// <summary>
	/// Numeric helpers.
	/// </summary>
	internal static class MathUtil
	{
		/// <summary>
		/// Returns the value limited to the range from minimum to maximum.
		/// </summary>
		public static double Clamp(double value, double minimum, double maximum)
		{
			return Math.Max(minimum, Math.Min(maximum, value));
		}
	}
}

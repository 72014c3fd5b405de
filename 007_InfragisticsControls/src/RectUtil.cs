using System.Windows;

namespace Infragistics.Controls
{
	/// <summary>
	/// Rectangle helpers.
	/// </summary>
	internal static class RectUtil
	{
		/// <summary>
		/// Returns the centre of the rectangle, or NaN coordinates for an empty one.
		/// </summary>
		public static Point GetCenter(Rect rect)
		{
			if (rect.IsEmpty)
				return new Point(double.NaN, double.NaN);
			return new Point(rect.X + 0.5 * rect.Width, rect.Y + 0.5 * rect.Height);
		}

		/// <summary>
		/// Returns the rectangle grown outwards on each side by that side of the thickness; an empty
		/// rectangle stays empty.
		/// </summary>
		public static Rect Inflate(Rect rect, Thickness thickness)
		{
			if (rect.IsEmpty)
				return Rect.Empty;
			return new Rect(rect.Left - thickness.Left, rect.Top - thickness.Top,
				System.Math.Max(0, rect.Width + thickness.Left + thickness.Right),
				System.Math.Max(0, rect.Height + thickness.Top + thickness.Bottom));
		}
	}
}

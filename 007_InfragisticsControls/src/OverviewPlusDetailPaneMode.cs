namespace Infragistics.Controls
{
	/// <summary>
	/// The display modes of the <see cref="XamOverviewPlusDetailPane"/>; each one is a visual state of
	/// its SizeStates group.
	/// </summary>
	public enum OverviewPlusDetailPaneMode
	{
		/// <summary>
		/// The full pane: the thumbnail and the zoom bar.
		/// </summary>
		Full,

		/// <summary>
		/// The thumbnail without the zoom bar.
		/// </summary>
		Compact,

		/// <summary>
		/// A shrunken thumbnail only.
		/// </summary>
		Minimal
	}
}

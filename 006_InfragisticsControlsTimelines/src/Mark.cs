using System.Windows.Controls;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// A tick mark of an <see cref="AxisPane"/>, drawn at <see cref="MarkValue"/> by the
    /// <see cref="TickMarksPanel"/>; also the pane drawn behind the axis.
    /// </summary>
    public class Mark : Control
    {
        /// <summary>
        /// The axis value the mark is centred on.
        /// </summary>
        internal double MarkValue { get; set; }
    }
}

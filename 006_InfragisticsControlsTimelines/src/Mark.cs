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
        /// Initializes a new instance of the Mark class.
        /// </summary>
        public Mark()
        {
            this.DefaultStyleKey = typeof(Mark);
        }

        /// <summary>
        /// The axis value the mark is centred on.
        /// </summary>
        internal double MarkValue { get; set; }
    }
}

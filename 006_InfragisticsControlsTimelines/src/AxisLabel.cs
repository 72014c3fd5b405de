using System.Windows.Controls;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// A label of an <see cref="AxisPane"/>: its content is the formatted value, and the
    /// <see cref="LabelsPanel"/> centres it on <see cref="LabelValue"/>.
    /// </summary>
    public class AxisLabel : ContentControl
    {
        /// <summary>
        /// Initializes a new instance of the AxisLabel class.
        /// </summary>
        public AxisLabel()
        {
            this.DefaultStyleKey = typeof(AxisLabel);
        }

        /// <summary>
        /// The axis value the label is centred on.
        /// </summary>
        internal double LabelValue { get; set; }
    }
}

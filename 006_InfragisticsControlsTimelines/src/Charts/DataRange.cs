namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// A range of data values, from <see cref="Minimum"/> to <see cref="Maximum"/>.
    /// </summary>
    public class DataRange
    {
        /// <summary>
        /// Initializes a new instance of the DataRange class.
        /// </summary>
        public DataRange(double minimum, double maximum)
        {
            this.Minimum = minimum;
            this.Maximum = maximum;
        }

        /// <summary>
        /// Gets the lowest value of the range.
        /// </summary>
        public double Minimum { get; private set; }

        /// <summary>
        /// Gets the highest value of the range.
        /// </summary>
        public double Maximum { get; private set; }
    }
}

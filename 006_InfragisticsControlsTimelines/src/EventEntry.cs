using System.ComponentModel;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// An event shown on the timeline: an instant at <see cref="Time"/>, or a span when it has a
    /// <see cref="Duration"/>. A change of its tooltip is announced, so the bound tooltip of its
    /// marks stays current.
    /// </summary>
    public class EventEntry : INotifyPropertyChanged
    {
        #region Private Members
        private object _toolTip;
        #endregion //Private Members

        #region Public Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets/Sets the time of the event, in the units of the axis.
        /// </summary>
        public double Time { get; set; }

        /// <summary>
        /// Gets/Sets how long the event lasts; 0 for an instant.
        /// </summary>
        public double Duration { get; set; }

        /// <summary>
        /// Gets/Sets the title the timeline shows in its details.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets/Sets the tooltip of the event's marks.
        /// </summary>
        public object ToolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;

                PropertyChangedEventHandler handler = this.PropertyChanged;

                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("ToolTip"));
            }
        }

        #endregion //Public Members

        #region Internal Members

        internal double TimeValue
        {
            get { return this.Time; }
        }

        internal double EndTimeValue
        {
            get { return this.Time + this.Duration; }
        }

        internal bool IsSpan
        {
            get { return this.Duration > 0; }
        }

        /// <summary>
        /// The control that shows the entry on the main axis, kept for reuse between redraws.
        /// </summary>
        internal EventControl AxisEvent { get; set; }

        /// <summary>
        /// The control that shows the entry on the preview axis.
        /// </summary>
        internal EventControl PreviewAxisEvent { get; set; }

        internal bool HasTitle()
        {
            return !string.IsNullOrEmpty(this.Title);
        }

        #endregion //Internal Members
    }
}

using System.ComponentModel;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// An event shown on the timeline: an instant at <see cref="Time"/>, or a span when it has a
    /// <see cref="Duration"/>. Changes are announced, so a bound tooltip stays current and the
    /// timeline redraws.
    /// </summary>
    public class EventEntry : INotifyPropertyChanged
    {
        #region Private Members
        private double _time;
        private double _duration;
        private string _title;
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
        public double Time
        {
            get { return _time; }
            set { _time = value; this.OnPropertyChanged("Time"); }
        }

        /// <summary>
        /// Gets/Sets how long the event lasts; 0 for an instant.
        /// </summary>
        public double Duration
        {
            get { return _duration; }
            set { _duration = value; this.OnPropertyChanged("Duration"); }
        }

        /// <summary>
        /// Gets/Sets the title the timeline shows in its details.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; this.OnPropertyChanged("Title"); }
        }

        /// <summary>
        /// Gets/Sets the tooltip of the event's marks.
        /// </summary>
        public object ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; this.OnPropertyChanged("ToolTip"); }
        }

        #endregion //Public Members

        #region Internal Members

        internal double TimeValue
        {
            get { return _time; }
        }

        internal double EndTimeValue
        {
            get { return _time + _duration; }
        }

        internal bool IsSpan
        {
            get { return _duration > 0; }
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
            return !string.IsNullOrEmpty(_title);
        }

        #endregion //Internal Members

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System;


namespace Infragistics.Controls.Timelines
{
        #region NumericTimeChangedEventArgs

    /// <summary>
    /// Event data for the <see cref="NumericTimeAxis"/> SelectedTimeChanged event.
    /// </summary>    
    public class NumericTimeChangedEventArgs : EventArgs
    {
        #region Private Variables

        /// <summary>
        /// Holds the value SelectedTime changed to; double.MinValue here means the selection was
        /// reset to its default.
        /// </summary>
        private double _newTime;

        #endregion //Private Variables

        #region Constructor

        /// <summary>
        /// Initializes an instance of the NumericTimeChangedEventArgs class.
        /// </summary>
        /// <param name="newTime"></param>
        public NumericTimeChangedEventArgs(double newTime)
        {
            // The value is stored as given, with no range check.
            NewTime = newTime;
        }

        #endregion //Constructor

        #region Public Methods


        /// <summary>
        /// Gets/Sets the new time.
        /// </summary>
        public double NewTime
        {
            get { return this._newTime; }
            set { this._newTime = value; }
        }

        #endregion //Public Methods
    }
        #endregion //NumericTimeChangedEventArgs
}

/*
 * Gives a timeline a numeric axis. The Minimum and Maximum properties are copied into the internal
 * range, tick and label spacing is chosen from the data span and the pixel width, and tick, label
 * and stripe positions are generated as evenly spaced values from the internal minimum. Changing
 * SelectedTime rearranges the thumb and the timeline details once the timeline is initialized, and
 * then raises SelectedTimeChanged. Stripes are drawn into the timeline scene's stripes panel from
 * each stripe group's unit, width and offset. Intervals are capped relative to the pixel size, and
 * a range error is reported through the timeline instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using Infragistics.Controls.Charts;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using Infragistics.Controls.Timelines.AutomationPeers;

namespace Infragistics.Controls.Timelines
{
        #region NumericTimeAxis

    /// <summary>
    /// A specialized <see cref="TimelineAxis"/> whose <see cref="TimelineAxis.DataType"/> is Numeric.
    /// </summary>
    public class NumericTimeAxis : TimelineAxis
    {        

        #region SelectedTimeProperty, SelectedTime
        /// <summary>
        /// Identifies the <see cref="NumericTimeAxis.SelectedTime"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(double), typeof(NumericTimeAxis), new PropertyMetadata(double.MinValue, OnSelectedTimeChanged));

        /// <summary>        
        /// Gets/Sets the selected time.
        /// </summary>     
        /// <seealso cref="SelectedTimeProperty"/>        
        public double SelectedTime
        {
            // The default is double.MinValue, as registered in the property metadata.
            get { return (double)this.GetValue(SelectedTimeProperty); }
            set
            {
                this.SetValue(SelectedTimeProperty, value);
            }
        }

        

        /// <summary>
        /// The property is registered on this type only, so the cast gives the axis that owns the
        /// value.
        /// </summary>
        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {            
            NumericTimeAxis axis = d as NumericTimeAxis;
            axis.OnSelectedTimeChanged((double)e.NewValue);            
        }

        /// <summary>
        /// With no Timeline, or while property updates are suspended, the method returns before
        /// raising SelectedTimeChanged. When the timeline exists but is not yet initialized,
        /// arranging is skipped but the event is still raised.
        /// </summary>
        private void OnSelectedTimeChanged(double newTime)
        {

            if (this.Timeline == null)
                return;

            if (this.SuspendPropertyUpdates)
                return;

           
            if (this.Timeline.Initialized == true)
            {                
                this.ArrangeThumb();
                this.Timeline.ArrangeDetails();                
            }

            NumericTimeChangedEventArgs e = new NumericTimeChangedEventArgs(newTime);
            this.OnSelectedTimeChanged(e);  
        }
        #endregion //SelectedTimeProperty, SelectedTime

        #region SelectedTimeChanged
        /// <summary>
        /// Holds the combined delegate for SelectedTimeChanged; it is changed only through the add
        /// and remove accessors below.
        /// </summary>
        private EventHandler<NumericTimeChangedEventArgs> _changed;
        /// <summary>        
        /// Occurs when the <see cref="SelectedTime"/> has changed.
        /// </summary>
        public event EventHandler<NumericTimeChangedEventArgs> SelectedTimeChanged
        {
            // Adds a handler without a lock. The new combined delegate is built from a snapshot
            // and published by CompareExchange only if the field still holds that snapshot. If
            // another thread changed it first, the loop retries with the value it found.
            add
            {
                EventHandler<NumericTimeChangedEventArgs> handler = this._changed;
                EventHandler<NumericTimeChangedEventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    EventHandler<NumericTimeChangedEventArgs> handlerToAdd = (EventHandler<NumericTimeChangedEventArgs>)EventHandler<NumericTimeChangedEventArgs>.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<NumericTimeChangedEventArgs>>(ref this._changed, handlerToAdd, newHandler);
                 
                }
                while (handler != newHandler);
            }
            // Removes a handler with the same compare-and-retry loop as add, so concurrent
            // removals do not lose each other's changes.
            remove
            {
                EventHandler<NumericTimeChangedEventArgs> handler = this._changed;
                EventHandler<NumericTimeChangedEventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    EventHandler<NumericTimeChangedEventArgs> handlerToRemove = (EventHandler<NumericTimeChangedEventArgs>)EventHandler<NumericTimeChangedEventArgs>.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<NumericTimeChangedEventArgs>>(ref this._changed, handlerToRemove, newHandler);
                }
                while (handler != newHandler);
            }
        }

        #endregion //SelectedTimeChanged
        
        #region OnSelectedTimeChanged
        /// <summary>                
        /// Raises the <see cref="SelectedTimeChanged"/> event.
        /// </summary>       
        /// <param name="e">Event args for event handlers</param>
        /// <seealso cref="SelectedTimeChanged"/>        
        protected virtual void OnSelectedTimeChanged(NumericTimeChangedEventArgs e)
        {
            // Handlers receive the axis as sender.
            if (this._changed != null)
                this._changed(this, e);
        }

        #endregion //OnSelectedTimeChanged

        #region MaximumProperty, Maximum
        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>        
        /// <seealso cref="Maximum"/>
        /// <seealso cref="ActualMaximum"/>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(NumericTimeAxis), new PropertyMetadata(0D, RangeAxis.OnPropertyChanged));
        
        /// <summary>        
        /// Gets/Sets the maximum value of the axis.
        /// </summary>     
        /// <seealso cref="MaximumProperty"/>        
        public double Maximum
        {

            // The default is 0, the same as Minimum, so with AutoRange false ValidateRange rejects
            // the defaults until Maximum is set above Minimum.
            get { return (double)this.GetValue(MaximumProperty); }
            set
            {
                this.SetValue(MaximumProperty, value);
            }

        } 

        #endregion //MaximumProperty, Maximum

        #region MinimumProperty, Minimum
                
        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>                
        /// <seealso cref="Minimum"/>
        /// <seealso cref="ActualMinimum"/>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(NumericTimeAxis), new PropertyMetadata(0D, RangeAxis.OnPropertyChanged));

        /// <summary>        
        /// Gets/Sets the minimum value of the axis.
        /// </summary>     
        /// <seealso cref="MinimumProperty"/>        
        public double Minimum
        {
            get { return (double)this.GetValue(MinimumProperty); }
            set
            {
                this.SetValue(MinimumProperty, value);
            }         
        }

        #endregion //MinimumProperty, Minimum
        
        #region ActualMinimum
        /// <summary>
        /// Contains the "mathematically" correct value beyond which the axis will not scroll.
        /// </summary>
        public double ActualMinimum
        {
            // Returns InternalMinimum, which SetMinMax fills from Minimum.
            get
            {
                return this.InternalMinimum;
            }
        }
        #endregion //ActualMinimum
        
        #region ActualMaximum
        /// <summary>
        /// Contains the "mathematically" correct value beyond which the axis will not scroll.
        /// </summary>
        public double ActualMaximum
        {
            get
            {
                return this.InternalMaximum;
            }
        }
        #endregion //ActualMaximum
        
        #region VisibleMinimum
        /// <summary>
        /// Contains the current window minimum value.
        /// </summary>
        public double VisibleMinimum
        {
            // Reports the window bound rather than Minimum, so it follows scrolling and zooming.
            get
            {
                return this.WindowMinimum;
            }            
        }
        #endregion //VisibleMinimum

        #region VisibleMaximum
        /// <summary>
        /// Contains the current window maximum value.
        /// </summary>
        public double VisibleMaximum
        {
            get
            {
                return this.WindowMaximum;
            }
        }
        #endregion //VisibleMaximum
        
        #region SetMinMax
        /// <summary>
        /// Copies the user bounds into the internal range that GetIntervals iterates and that
        /// ActualMinimum and ActualMaximum report.
        /// </summary>
        internal protected override void SetMinMax()
        {
            this.InternalMinimum = this.Minimum;
            this.InternalMaximum = this.Maximum;
        }
        #endregion //SetMinMax

        #region DetermineAutoInterval
        /// <summary>
        /// Calculates the interval between tickmarks/labels when Unit value is not explicitly set.
        /// </summary>
        /// <param name="minimum">Minimum point.</param>
        /// <param name="maximum">Maximum point.</param>
        /// <returns></returns>
        protected override double DetermineAutoInterval(double minimum, double maximum)
        {
            // Steps down from the next power of ten through 10, 5, 2, 1 multiples until one more
            // step would exceed MaxIntervals across the range. Example: a range of 100 at
            // width 400 gives MaxIntervals 12.8. Candidates 100, 50 and 20 are accepted; 10 gives 10
            // intervals and is accepted; 5 would give 20 intervals, so the result is 10.
            Func<double, double> Exponent = x => { return Math.Ceiling(Math.Log(x, 10)); };
            // Scales a value to its leading digit. Exponent rounds the base-10 log up, so exact
            // powers of ten give 10 rather than 1: 100 gives 10, 50 gives 5 and 20 gives 2.
            Func<double, double> GetDigit = x => { return x / Math.Pow(10, Exponent(x) - 1); };
            double IntervalsPer200Pixels = 6.4d;
            // The width is clamped to at least 1, so an unmeasured axis still yields a finite
            // MaxIntervals.
            double width = Math.Max(1, this.ActualWidth);
            // 6.4 intervals per 200 pixels is 0.032 per pixel: a 400-pixel axis allows 12.8
            // intervals and a 1000-pixel axis allows 32.
            double MaxIntervals = (width / 200d) * IntervalsPer200Pixels;
            // The absolute difference is taken, so the order of minimum and maximum does not
            // matter.
            double Delta = Math.Abs(minimum - maximum);
            double UnitValue = Math.Pow(10, Exponent(Delta));
            double Current = UnitValue;

            while (true)
            {
                int Digit = (int)GetDigit(Current);
                // These divisions step through a decade in the order 10, 5, 2 and then the next
                // 10, for example 100, 50, 20, 10, 5. A leading digit outside 1, 2, 5 and 10 ends
                // the search.
                if (Digit == 5) Current = TimelineAxis.RemoveNoiseFromDoubleMath(Current / 2.5);
                else if (Digit == 2 || Digit == 1 || Digit == 10) Current = TimelineAxis.RemoveNoiseFromDoubleMath(Current / 2d);
                else { break; }
                // The test comes before the assignment, so the candidate that would exceed
                // MaxIntervals is never returned.
                if (Delta / Current > MaxIntervals) { break; }
                UnitValue = Current;
            }

            return UnitValue;
        }

        #endregion //DetermineAutoInterval
        
        #region SetRoundValues
        /// <summary>
        /// With AutoRange on, the spacing comes from the supplied data range. With AutoRange off
        /// and Unit 0, it comes from the user bounds. An explicit Unit is handed to
        /// SetAxisProperties instead.
        /// </summary>
        internal protected override void SetRoundValues(DataRange range)
        {
            base.SetRoundValues(range);
            if (AutoRange == true)
            {
                this.ActualUnit = DetermineAutoInterval(range.Minimum, range.Maximum);
            }
            else 
	        {
		        if (this.Unit == 0)
                {
                    this.ActualUnit = DetermineAutoInterval(InternalMinimum, InternalMaximum);
                }
                else
                {
                    SetAxisProperties();
                }
	        }
            
        }
        #endregion //SetRoundValues

        #region GetEmptyAxisRange
        /// <summary>
        /// An axis with no data gets the range 0 to 100.
        /// </summary>
        internal override DataRange GetEmptyAxisRange()
        {
            return new DataRange(0, 100d);
        }
        #endregion //GetEmptyAxisRange

        #region GetIntervals
        /// <summary>
        /// Values start at InternalMinimum and step by interval up to InternalMaximum, inclusive.
        /// Noise removal after each step lets d land exactly on the maximum so that it is included.
        /// At most visiblepoints + 1 values are returned: with SizeInPixels 1000 the cap is 200, so
        /// up to 201 values. This also stops a zero or very small interval from looping forever.
        /// </summary>
        internal override IEnumerable<double> GetIntervals(double interval)
        {
            List<double> intervals = new List<double>();

            // The SizeInPixels will be 0 when the label panel is first trying to get the to adjust its desired extent
            // for the intervals.
			if (this.SizeInPixels == 0)
				return intervals;
            
            // At least 100, however narrow the axis.
            int visiblepoints = (int)Math.Max(100, SizeInPixels / 5);

            int i = 0;
            for (double d = InternalMinimum; d <= InternalMaximum; d = TimelineAxis.RemoveNoiseFromDoubleMath(d + interval))
            {
                if (i++ > visiblepoints)
                {
                    string message = SR.GetString("Error_NumericTimeAxis_Intervals");

                    ArgumentException exception = new ArgumentException(message);
                    // The loop stops whether or not a timeline is present; the error is reported
                    // only when there is one.
                    if (this.Timeline == null)
                        break;

                    this.Timeline.ErrorMessage(exception);
                    break;
                }

                intervals.Add(d);                
            }

            return intervals;
        }
        #endregion //GetIntervals

        #region GetNextPosition
        
		/// <summary>
		/// Without alignment, forward moves up by one interval and backward moves down. With
		/// alignment, current 23 and interval 10 give 30 forward and 20 backward; a value already
		/// on a multiple stays put.
		/// </summary>
		private static double GetNextPosition( double current, bool forward, bool alignToInterval, double interval )
		{
			double result = current;

			if ( alignToInterval == false )
			{
				double sign = forward ? 1 : -1;

				// Noise removal is applied to both the step and the sum, so repeated stepping does
				// not drift off the interval grid.
				result = TimelineAxis.RemoveNoiseFromDoubleMath( current 
					+ TimelineAxis.RemoveNoiseFromDoubleMath( sign * interval ) );
			}
			else
			{
				// Rounding the quotient up or down snaps to the next grid multiple. A value
				// already on the grid gives a whole quotient, so it stays where it is.
				if ( forward )
					result = TimelineAxis.RemoveNoiseFromDoubleMath( 
						TimelineAxis.RemoveNoiseFromDoubleMath( Math.Ceiling( current / interval ) ) * interval );
				else
					result = TimelineAxis.RemoveNoiseFromDoubleMath( 
						TimelineAxis.RemoveNoiseFromDoubleMath( Math.Floor( current / interval ) ) * interval );
			}

			return result;
		}       
		#endregion //GetNextPosition        
        
        #region DataType
        /// <summary>
        /// DrawLabels in AxisPane checks this, so numeric labels keep the raw double as their
        /// content.
        /// </summary>
        internal override Infragistics.Controls.Timelines.DataType DataType
        {
            get
            {
                return Infragistics.Controls.Timelines.DataType.Numeric;
            }
        }
        #endregion //DataType

		#region SelectedTimeValue
		/// <summary>
		/// Maps the base class's double contract onto SelectedTime. The setter goes through
		/// SetValue, so the change callback and event run.
		/// </summary>
		internal override double SelectedTimeValue
		{
			get
			{
				if (this.SelectedTime == double.MinValue)
					return double.MinValue;

				return this.SelectedTime;
			}
			set
			{
				this.SelectedTime = value;
			}
		}
		#endregion //SelectedTimeValue	

        #region ValidateRange
        /// <summary>
        /// An axis with no Parent passes without checks. With AutoRange on, any Minimum and Maximum
        /// pass. Otherwise Minimum must be strictly below Maximum, and a failure is reported to the
        /// timeline as an ArgumentException instead of being thrown.
        /// </summary>
        internal override bool ValidateRange()
        {
            if (this.Parent == null)
                return true;

            if (this.AutoRange == false && this.Minimum >= this.Maximum)
            {                    
                string message = SR.GetString("Error_If_AutoRange_False");

                System.ArgumentException exception = new System.ArgumentException(message);

                 this.Timeline.ErrorMessage(exception);

                return false;
            }

            return true;
        }
        #endregion //ValidateRange	

        #region DrawStripes

        /// <summary>
        /// Rebuilds all stripes. Each stripe's width in axis units is the group's Width, or
        /// ActualUnit when Width is NaN or 0. That width becomes pixels as the distance between the
        /// positions of the interval and of 0. Example: if 0 maps to 50 px and 10 maps to 150 px,
        /// an interval of 10 gives 100 px.
        /// </summary>
        internal override void DrawStripes()
        {
            this.Timeline.Scene.StripesPanel.Children.Clear();

            double originX = this.GetWindowBasedPosition(0);

            foreach (var stripeGroup in this.Stripes)
            {
                double interval;
                if (double.IsNaN(stripeGroup.Width) || stripeGroup.Width == 0)
                    interval = this.ActualUnit;
                else
                    interval = stripeGroup.Width;

                double offset = Math.Abs(this.GetWindowBasedPosition(interval) - originX);

                IEnumerable<double> intervals = this.GetStripeIntervals(stripeGroup);

                foreach (double current in intervals)
                {
                    double functionalValue = current + stripeGroup.UnitOffset;
                    double startPixel = this.GetWindowBasedPosition(functionalValue);
                    double endPixel = startPixel + offset;

                    // Skips stripes that end left of the visible area or start past the window
                    // maximum; partly visible stripes are kept.
                    if (endPixel < 0 || functionalValue > this.WindowMaximum)
                        continue;

                    Stripe stripe = new Stripe();
                    stripe.StripeValue = functionalValue;
                    stripe.ActualUnit = interval;

                    stripe.Fill = stripeGroup.Fill;
                    stripe.Stroke = stripeGroup.Stroke;                    
                    stripe.StrokeThickness = stripeGroup.StrokeThickness;

                    if (stripeGroup.Style != null)
                        stripe.Style = stripeGroup.Style;

                    this.Timeline.Scene.StripesPanel.Children.Add(stripe);
                }
            }
            
        }

        /// <summary>
        /// Without an explicit Unit, stripes start every two ActualUnits while each one is one
        /// ActualUnit wide by default. With ActualUnit 10, stripes begin every 20 and leave gaps of
        /// 10. Start values come from GetIntervals, so they begin at InternalMinimum, not at the
        /// window minimum.
        /// </summary>
        private IEnumerable<double> GetStripeIntervals(StripeGroup stripeGroup)
        {
            double sInterval;
            
            if (stripeGroup.Unit != 0)
                sInterval = stripeGroup.Unit;
            else
                sInterval = this.ActualUnit * 2;

            return this.GetIntervals(sInterval);
        }

        #endregion //DrawStripes

        #region OnCreateAutomationPeer

        /// <summary>
        /// Creates the automation peer for the <see cref="NumericTimeAxis"/>.
        /// </summary>
        /// <returns></returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Gives UI automation a peer specific to the numeric axis.
            return new NumericTimeAxisAutomationPeer(this);
        }

        #endregion //OnCreateAutomationPeer

    }
    #endregion //NumericTimeAxis

}

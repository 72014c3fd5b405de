using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Infragistics.Controls.Charts;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// The main axis of a <see cref="Timeline"/>. It works out the range (from Minimum/Maximum, or
    /// from the entries when <see cref="AutoRange"/> is on), the interval between ticks and labels,
    /// the visible window within the range, the stripes drawn behind the entries, and the selected
    /// time shown by the thumb.
    /// </summary>
    [TemplatePart(Name = TimelineAxis.ThumbElementName, Type = typeof(Thumb))]
    public abstract class TimelineAxis : RangeAxis
    {
        #region Constants
        internal const string ThumbElementName = "ThumbElement";

        /// <summary>
        /// Minor tick marks divide each interval into this many parts.
        /// </summary>
        private const double MinorTickMarksPerInterval = 5;

        /// <summary>
        /// Zooming stops when the window is this fraction of the range.
        /// </summary>
        private const double MinimumWindowFraction = 0.001;
        #endregion //Constants

        #region Private Members
        private readonly ObservableCollection<StripeGroup> _stripes = new ObservableCollection<StripeGroup>();
        private Thumb _thumb;
        private double _windowMinimum = double.NaN;
        private double _windowMaximum = double.NaN;
        private double _rangeMinimum = double.NaN;
        private double _rangeMaximum = double.NaN;
        private bool _isValid;
        #endregion //Private Members

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the TimelineAxis class.
        /// </summary>
        protected TimelineAxis()
        {
            _stripes.CollectionChanged += (sender, e) => this.Refresh();
        }
        #endregion //Constructor

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="AutoRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoRangeProperty =
            DependencyProperty.Register("AutoRange", typeof(bool), typeof(TimelineAxis), new PropertyMetadata(true, RangeAxis.OnPropertyChanged));

        /// <summary>
        /// Gets/Sets whether the range comes from the entries of the timeline (true) or from the
        /// Minimum and Maximum of the axis (false).
        /// </summary>
        public bool AutoRange
        {
            get { return (bool)this.GetValue(AutoRangeProperty); }
            set { this.SetValue(AutoRangeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Unit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register("Unit", typeof(double), typeof(TimelineAxis), new PropertyMetadata(0D, RangeAxis.OnPropertyChanged));

        /// <summary>
        /// Gets/Sets the interval between tick marks and labels; 0 lets the axis choose it.
        /// </summary>
        public double Unit
        {
            get { return (double)this.GetValue(UnitProperty); }
            set { this.SetValue(UnitProperty, value); }
        }

        #endregion //Dependency Properties

        #region Public Members

        /// <summary>
        /// Gets the groups of stripes drawn behind the entries.
        /// </summary>
        public ObservableCollection<StripeGroup> Stripes
        {
            get { return _stripes; }
        }

        #endregion //Public Members

        #region Internal Members

        /// <summary>
        /// The lowest value of the working range.
        /// </summary>
        internal double InternalMinimum { get; set; }

        /// <summary>
        /// The highest value of the working range.
        /// </summary>
        internal double InternalMaximum { get; set; }

        /// <summary>
        /// The interval in use between major tick marks and labels.
        /// </summary>
        internal double ActualUnit { get; set; }

        /// <summary>
        /// True while the axis is being initialized (between BeginInit and EndInit): property
        /// changes then neither recalculate nor redraw it.
        /// </summary>
        internal bool SuspendPropertyUpdates { get; set; }

        /// <summary>
        /// The selected time as an axis value; double.MinValue when nothing is selected.
        /// </summary>
        internal abstract double SelectedTimeValue { get; set; }

        internal override bool IsValid
        {
            get { return _isValid; }
        }

        internal override double WindowMinimum
        {
            get { return _windowMinimum; }
        }

        internal override double WindowMaximum
        {
            get { return _windowMaximum; }
        }

        internal override IEnumerable<EventEntry> VisibleEntries
        {
            get
            {
                if (this.Timeline == null)
                    return Enumerable.Empty<EventEntry>();

                double min = this.WindowMinimum, max = this.WindowMaximum;

                return this.Timeline.Entries.Where(entry => entry.EndTimeValue >= min && entry.TimeValue <= max).ToList();
            }
        }

        /// <summary>
        /// Copies the user's bounds into the working range.
        /// </summary>
        internal protected abstract void SetMinMax();

        /// <summary>
        /// Works out the interval between tick marks and labels over minimum..maximum.
        /// </summary>
        protected abstract double DetermineAutoInterval(double minimum, double maximum);

        /// <summary>
        /// The range shown when there is nothing to derive one from.
        /// </summary>
        internal abstract DataRange GetEmptyAxisRange();

        /// <summary>
        /// Returns the values from InternalMinimum to InternalMaximum, <paramref name="interval"/> apart.
        /// </summary>
        internal abstract IEnumerable<double> GetIntervals(double interval);

        /// <summary>
        /// Checks the user's settings, reporting through the timeline what is wrong.
        /// </summary>
        internal abstract bool ValidateRange();

        /// <summary>
        /// Fills the timeline's stripes panel with the stripes of <see cref="Stripes"/>.
        /// </summary>
        internal abstract void DrawStripes();

        /// <summary>
        /// With AutoRange, the working range becomes the given data range. Derived axes then work
        /// out <see cref="ActualUnit"/>.
        /// </summary>
        internal protected virtual void SetRoundValues(DataRange range)
        {
            if (this.AutoRange)
            {
                this.InternalMinimum = range.Minimum;
                this.InternalMaximum = range.Maximum;
            }
        }

        /// <summary>
        /// Takes the explicitly set <see cref="Unit"/> as the interval.
        /// </summary>
        internal void SetAxisProperties()
        {
            this.ActualUnit = this.Unit;
        }

        internal override IEnumerable<double> GetMajorTickMarkIntervals()
        {
            return this.GetIntervals(this.ActualUnit);
        }

        internal override IEnumerable<double> GetMinorTickMarkIntervals()
        {
            return this.GetIntervals(TimelineAxis.RemoveNoiseFromDoubleMath(this.ActualUnit / MinorTickMarksPerInterval));
        }

        internal override IEnumerable<double> GetLabelIntervals()
        {
            return this.GetIntervals(this.ActualUnit);
        }

        /// <summary>
        /// Rounds a result to 15 significant digits, dropping the binary noise of double
        /// arithmetic: 0.1 + 0.2 gives 0.3 rather than 0.30000000000000004.
        /// </summary>
        internal static double RemoveNoiseFromDoubleMath(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value;

            return double.Parse(value.ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Recalculates the range, the interval and the window, then redraws. With AutoRange the
        /// range comes from the timeline's entries (or <see cref="GetEmptyAxisRange"/> when there
        /// are none); otherwise from <see cref="SetMinMax"/>. When the range changes the window
        /// shows all of it.
        /// </summary>
        internal override void Refresh()
        {
            if (this.Timeline == null || this.SuspendPropertyUpdates)
                return;

            _isValid = this.ValidateRange();

            if (this.IsValid)
            {
                DataRange range;

                if (this.AutoRange)
                {
                    range = this.Timeline.GetEntriesRange(this.GetEmptyAxisRange());
                }
                else
                {
                    this.SetMinMax();
                    range = new DataRange(this.InternalMinimum, this.InternalMaximum);
                }

                this.SetRoundValues(range);

                if (this.InternalMinimum != _rangeMinimum || this.InternalMaximum != _rangeMaximum)
                {
                    _rangeMinimum = this.InternalMinimum;
                    _rangeMaximum = this.InternalMaximum;
                    _windowMinimum = this.InternalMinimum;
                    _windowMaximum = this.InternalMaximum;
                }
            }

            this.Redraw();
        }

        /// <summary>
        /// Draws what the axis shows: its pane, the stripes, the thumb, the preview axis and the
        /// details of the timeline. Nothing is drawn before the timeline is initialized.
        /// </summary>
        internal void Redraw()
        {
            if (this.Timeline == null || this.Timeline.Initialized == false)
                return;

            this.ArrangePane();

            if (this.IsValid)
                this.DrawStripes();
            else
                this.Timeline.Scene.StripesPanel.Children.Clear();

            this.ArrangeThumb();
            this.Timeline.ArrangePreview();
            this.Timeline.ArrangeDetails();
        }

        /// <summary>
        /// Moves the visible window to minimum..maximum, kept within the range and no narrower
        /// than a thousandth of it, and redraws.
        /// </summary>
        internal void SetWindow(double minimum, double maximum)
        {
            if (!this.IsValid)
                return;

            double range = this.InternalMaximum - this.InternalMinimum;
            double width = Math.Min(range, Math.Max(maximum - minimum, range * MinimumWindowFraction));

            // A window pushed past either end keeps its width and stops at that end.
            minimum = Math.Max(this.InternalMinimum, Math.Min(minimum, this.InternalMaximum - width));

            _windowMinimum = minimum;
            _windowMaximum = minimum + width;

            this.Redraw();
        }

        /// <summary>
        /// Scales the visible window by <paramref name="factor"/> around the value at
        /// <paramref name="position"/> pixels, which stays where it is: below 1 zooms in.
        /// </summary>
        internal void ZoomWindow(double position, double factor)
        {
            double center = this.GetValueFromPosition(position);

            this.SetWindow(center - (center - this.WindowMinimum) * factor,
                center + (this.WindowMaximum - center) * factor);
        }

        /// <summary>
        /// Places the thumb on the selected time, or hides it when nothing is selected or the
        /// selected time is outside the visible window.
        /// </summary>
        internal void ArrangeThumb()
        {
            if (_thumb == null)
                return;

            double value = this.SelectedTimeValue;

            if (!this.IsValid || value == double.MinValue || value < this.WindowMinimum || value > this.WindowMaximum)
            {
                _thumb.Visibility = Visibility.Collapsed;
                return;
            }

            _thumb.Visibility = Visibility.Visible;

            double width = double.IsNaN(_thumb.Width) ? _thumb.ActualWidth : _thumb.Width;

            Canvas.SetLeft(_thumb, this.GetWindowBasedPosition(value) - width / 2);
        }

        #endregion //Internal Members

        #region Overrides

        /// <summary>
        /// Suspends property updates while the axis is initialized.
        /// </summary>
        public override void BeginInit()
        {
            base.BeginInit();
            this.SuspendPropertyUpdates = true;
        }

        /// <summary>
        /// Resumes property updates and recalculates the axis.
        /// </summary>
        public override void EndInit()
        {
            this.SuspendPropertyUpdates = false;
            base.EndInit();
            this.Refresh();
        }

        /// <summary>
        /// Finds the thumb of the template, then the pane (see <see cref="RangeAxis.OnApplyTemplate"/>).
        /// </summary>
        public override void OnApplyTemplate()
        {
            _thumb = this.GetTemplateChild(ThumbElementName) as Thumb;

            base.OnApplyTemplate();
        }

        #endregion //Overrides
    }
}

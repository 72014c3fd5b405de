using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// Base of the axes a <see cref="Timeline"/> shows: the main <see cref="TimelineAxis"/> and the
    /// <see cref="PreviewAxis"/>. It owns the look of ticks, labels and pane, maps axis values to
    /// pixels of its visible window, and hands its <see cref="AxisPane"/> template part the values
    /// to draw.
    /// </summary>
    [TemplatePart(Name = RangeAxis.AxisPaneElementName, Type = typeof(AxisPane))]
    public abstract class RangeAxis : Control
    {
        #region Constants
        internal const string AxisPaneElementName = "AxisPaneElement";
        #endregion //Constants

        #region Private Members
        private Timeline _timeline;
        private AxisPane _axisPane;
        #endregion //Private Members

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the RangeAxis class.
        /// </summary>
        protected RangeAxis()
        {
            // NumericTimeAxis and PreviewAxis take their styles from the theme.
            this.DefaultStyleKey = this.GetType();

            // Pixel positions and the number of intervals depend on the width, so a resize redraws.
            this.SizeChanged += (sender, e) => this.Refresh();
        }
        #endregion //Constructor

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="ShowLabels"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowLabelsProperty =
            DependencyProperty.Register("ShowLabels", typeof(bool), typeof(RangeAxis), new PropertyMetadata(true, RangeAxis.OnPropertyChanged));

        /// <summary>
        /// Gets/Sets whether the axis shows its labels.
        /// </summary>
        public bool ShowLabels
        {
            get { return (bool)this.GetValue(ShowLabelsProperty); }
            set { this.SetValue(ShowLabelsProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ShowMajorTickMarks"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowMajorTickMarksProperty =
            DependencyProperty.Register("ShowMajorTickMarks", typeof(bool), typeof(RangeAxis), new PropertyMetadata(true, RangeAxis.OnPropertyChanged));

        /// <summary>
        /// Gets/Sets whether the axis shows a tick mark at every interval.
        /// </summary>
        public bool ShowMajorTickMarks
        {
            get { return (bool)this.GetValue(ShowMajorTickMarksProperty); }
            set { this.SetValue(ShowMajorTickMarksProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ShowMinorTickMarks"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowMinorTickMarksProperty =
            DependencyProperty.Register("ShowMinorTickMarks", typeof(bool), typeof(RangeAxis), new PropertyMetadata(false, RangeAxis.OnPropertyChanged));

        /// <summary>
        /// Gets/Sets whether the axis shows tick marks between the intervals.
        /// </summary>
        public bool ShowMinorTickMarks
        {
            get { return (bool)this.GetValue(ShowMinorTickMarksProperty); }
            set { this.SetValue(ShowMinorTickMarksProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(RangeAxis), new PropertyMetadata(null, RangeAxis.OnPropertyChanged));

        /// <summary>
        /// Gets/Sets the style of the <see cref="AxisLabel"/>s.
        /// </summary>
        public Style LabelStyle
        {
            get { return (Style)this.GetValue(LabelStyleProperty); }
            set { this.SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="MajorTickMarkStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkStyleProperty =
            DependencyProperty.Register("MajorTickMarkStyle", typeof(Style), typeof(RangeAxis), new PropertyMetadata(null, RangeAxis.OnPropertyChanged));

        /// <summary>
        /// Gets/Sets the style of the major tick <see cref="Mark"/>s.
        /// </summary>
        public Style MajorTickMarkStyle
        {
            get { return (Style)this.GetValue(MajorTickMarkStyleProperty); }
            set { this.SetValue(MajorTickMarkStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="MinorTickMarkStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkStyleProperty =
            DependencyProperty.Register("MinorTickMarkStyle", typeof(Style), typeof(RangeAxis), new PropertyMetadata(null, RangeAxis.OnPropertyChanged));

        /// <summary>
        /// Gets/Sets the style of the minor tick <see cref="Mark"/>s.
        /// </summary>
        public Style MinorTickMarkStyle
        {
            get { return (Style)this.GetValue(MinorTickMarkStyleProperty); }
            set { this.SetValue(MinorTickMarkStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PaneStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PaneStyleProperty =
            DependencyProperty.Register("PaneStyle", typeof(Style), typeof(RangeAxis), new PropertyMetadata(null));

        /// <summary>
        /// Gets/Sets the style of the <see cref="Mark"/> drawn behind the axis.
        /// </summary>
        public Style PaneStyle
        {
            get { return (Style)this.GetValue(PaneStyleProperty); }
            set { this.SetValue(PaneStyleProperty, value); }
        }

        /// <summary>
        /// Property changed callback shared by the properties that change what the axis draws: it
        /// recalculates and redraws the axis.
        /// </summary>
        internal static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeAxis axis = d as RangeAxis;

            if (axis != null)
                axis.Refresh();
        }

        #endregion //Dependency Properties

        #region Internal Members

        /// <summary>
        /// The timeline that shows this axis; set by the timeline.
        /// </summary>
        internal Timeline Timeline
        {
            get { return _timeline; }
            set { _timeline = value; }
        }

        /// <summary>
        /// The pane of the template that draws ticks, labels and events.
        /// </summary>
        internal AxisPane AxisPane
        {
            get { return _axisPane; }
        }

        /// <summary>
        /// Whether the range was accepted by the last recalculation; nothing is drawn otherwise.
        /// </summary>
        internal abstract bool IsValid { get; }

        /// <summary>
        /// The width in pixels that the visible window is spread over; 0 before the first layout.
        /// </summary>
        internal double SizeInPixels
        {
            get { return _axisPane != null ? _axisPane.ActualWidth : this.ActualWidth; }
        }

        internal abstract DataType DataType { get; }

        /// <summary>
        /// The lowest value of the visible window.
        /// </summary>
        internal abstract double WindowMinimum { get; }

        /// <summary>
        /// The highest value of the visible window.
        /// </summary>
        internal abstract double WindowMaximum { get; }

        /// <summary>
        /// The entries that overlap the visible window.
        /// </summary>
        internal abstract IEnumerable<EventEntry> VisibleEntries { get; }

        internal abstract IEnumerable<double> GetMajorTickMarkIntervals();

        internal abstract IEnumerable<double> GetMinorTickMarkIntervals();

        internal abstract IEnumerable<double> GetLabelIntervals();

        /// <summary>
        /// Recalculates what the axis shows and redraws it.
        /// </summary>
        internal abstract void Refresh();

        /// <summary>
        /// Redraws the <see cref="AxisPane"/> once its own template has given it its panels; while
        /// the axis is not valid the panels are emptied instead.
        /// </summary>
        internal void ArrangePane()
        {
            AxisPane pane = _axisPane;

            if (pane == null || pane.TickMarksPanel == null || pane.LabelsPanel == null || pane.AxisEventsPanel == null)
                return;

            if (this.IsValid)
            {
                pane.ArrangeElements();
            }
            else
            {
                pane.TickMarksPanel.Children.Clear();
                pane.LabelsPanel.Children.Clear();
                pane.AxisEventsPanel.Children.Clear();
            }
        }

        /// <summary>
        /// Returns the pixel position of a value within the visible window: WindowMinimum is at 0
        /// and WindowMaximum at <see cref="SizeInPixels"/>. For example, with a window of 0..100
        /// over 400 pixels, 25 is at 100.
        /// </summary>
        internal double GetWindowBasedPosition(double value)
        {
            double span = this.WindowMaximum - this.WindowMinimum;

            if (!(span > 0))
                return 0;

            return (value - this.WindowMinimum) / span * this.SizeInPixels;
        }

        /// <summary>
        /// The reverse of <see cref="GetWindowBasedPosition"/>: the value at a pixel position.
        /// </summary>
        internal double GetValueFromPosition(double position)
        {
            double size = this.SizeInPixels;

            if (size == 0)
                return this.WindowMinimum;

            return this.WindowMinimum + position / size * (this.WindowMaximum - this.WindowMinimum);
        }

        /// <summary>
        /// Gives a label the value as its content, and the <see cref="LabelStyle"/>.
        /// </summary>
        internal void SetLabelProperties(AxisLabel axisLabel, object labelValue)
        {
            axisLabel.Content = labelValue;

            if (this.LabelStyle != null)
                axisLabel.Style = this.LabelStyle;
        }

        #endregion //Internal Members

        #region Overrides

        /// <summary>
        /// Finds the <see cref="AxisPane"/> of the template and draws the axis.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _axisPane = this.GetTemplateChild(AxisPaneElementName) as AxisPane;

            if (_axisPane != null)
                _axisPane.Axis = this;

            this.Refresh();
        }

        #endregion //Overrides
    }
}

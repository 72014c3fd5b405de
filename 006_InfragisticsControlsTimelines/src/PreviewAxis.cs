using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// The overview under the main axis of a <see cref="Timeline"/>: it shows the whole range of
    /// the main axis with all entries, and a window thumb over the part the main axis shows.
    /// Dragging the thumb pans the main axis.
    /// </summary>
    [TemplatePart(Name = PreviewAxis.WindowElementName, Type = typeof(Thumb))]
    public class PreviewAxis : RangeAxis
    {
        #region Constants
        internal const string WindowElementName = "WindowElement";
        #endregion //Constants

        #region Private Members
        private Thumb _window;
        #endregion //Private Members

        #region Internal Members

        /// <summary>
        /// The main axis of the timeline, whose range and intervals the preview shows.
        /// </summary>
        private TimelineAxis MainAxis
        {
            get { return this.Timeline != null ? this.Timeline.Axis : null; }
        }

        internal override bool IsValid
        {
            get { return this.MainAxis != null && this.MainAxis.IsValid; }
        }

        internal override DataType DataType
        {
            get { return this.MainAxis != null ? this.MainAxis.DataType : DataType.Numeric; }
        }

        /// <summary>
        /// The preview always shows the whole range of the main axis.
        /// </summary>
        internal override double WindowMinimum
        {
            get { return this.MainAxis != null ? this.MainAxis.InternalMinimum : 0; }
        }

        internal override double WindowMaximum
        {
            get { return this.MainAxis != null ? this.MainAxis.InternalMaximum : 0; }
        }

        internal override IEnumerable<EventEntry> VisibleEntries
        {
            get { return this.Timeline != null ? this.Timeline.Entries.ToList() : Enumerable.Empty<EventEntry>(); }
        }

        internal override IEnumerable<double> GetMajorTickMarkIntervals()
        {
            return this.MainAxis.GetMajorTickMarkIntervals();
        }

        internal override IEnumerable<double> GetMinorTickMarkIntervals()
        {
            return this.MainAxis.GetMinorTickMarkIntervals();
        }

        internal override IEnumerable<double> GetLabelIntervals()
        {
            return this.MainAxis.GetLabelIntervals();
        }

        /// <summary>
        /// Redraws the pane and puts the window thumb over the main axis's visible window.
        /// </summary>
        internal override void Refresh()
        {
            if (this.Timeline == null || this.Timeline.Initialized == false)
                return;

            this.ArrangePane();

            this.ArrangeWindow();
        }

        #endregion //Internal Members

        #region Overrides

        /// <summary>
        /// Finds the window thumb of the template, then the pane.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_window != null)
                _window.DragDelta -= this.Window_DragDelta;

            _window = this.GetTemplateChild(WindowElementName) as Thumb;

            if (_window != null)
                _window.DragDelta += this.Window_DragDelta;

            base.OnApplyTemplate();
        }

        #endregion //Overrides

        #region Private Methods

        private void ArrangeWindow()
        {
            if (_window == null)
                return;

            if (!this.IsValid)
            {
                _window.Visibility = Visibility.Collapsed;
                return;
            }

            double left = this.GetWindowBasedPosition(this.MainAxis.WindowMinimum);
            double right = this.GetWindowBasedPosition(this.MainAxis.WindowMaximum);

            _window.Visibility = Visibility.Visible;
            _window.Width = Math.Max(1, right - left);
            Canvas.SetLeft(_window, left);
        }

        /// <summary>
        /// Moves the main axis's window by the value the dragged pixels stand for.
        /// </summary>
        private void Window_DragDelta(object sender, DragDeltaEventArgs e)
        {
            TimelineAxis axis = this.MainAxis;

            if (axis == null || !axis.IsValid || this.SizeInPixels == 0)
                return;

            double delta = e.HorizontalChange / this.SizeInPixels * (this.WindowMaximum - this.WindowMinimum);

            axis.SetWindow(axis.WindowMinimum + delta, axis.WindowMaximum + delta);
        }

        #endregion //Private Methods
    }
}

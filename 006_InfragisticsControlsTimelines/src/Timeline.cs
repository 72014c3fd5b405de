using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Infragistics.Controls.Charts;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// Shows <see cref="Entries"/> along an <see cref="Axis"/> (for example a
    /// <see cref="NumericTimeAxis"/>), with a scene above the axis for stripes, entry titles and
    /// the selected-time line, and a <see cref="PreviewAxis"/> below it showing the whole range.
    /// The mouse wheel over the timeline zooms the visible window; dragging the preview's window
    /// pans it.
    /// </summary>
    [TemplatePart(Name = Timeline.SceneElementName, Type = typeof(TimelineScene))]
    [TemplatePart(Name = Timeline.PreviewAxisElementName, Type = typeof(PreviewAxis))]
    public class Timeline : Control
    {
        #region Constants
        private const string SceneElementName = "SceneElement";
        private const string PreviewAxisElementName = "PreviewAxisElement";

        /// <summary>
        /// The height of a row of entry titles in the scene.
        /// </summary>
        private const double DetailRowHeight = 20;

        /// <summary>
        /// A mouse wheel notch zooms in to this fraction of the window, or out by its inverse.
        /// </summary>
        private const double ZoomFactor = 0.8;
        #endregion //Constants

        #region Private Members
        private readonly ObservableCollection<EventEntry> _entries = new ObservableCollection<EventEntry>();
        private TimelineScene _scene;
        private PreviewAxis _previewAxis;
        private bool _initialized;
        #endregion //Private Members

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the Timeline class.
        /// </summary>
        public Timeline()
        {
            this.DefaultStyleKey = typeof(Timeline);

            // The axis's range may come from the entries.
            _entries.CollectionChanged += (sender, e) => { if (this.Axis != null) this.Axis.Refresh(); };
        }
        #endregion //Constructor

        #region Public Members

        /// <summary>
        /// Identifies the <see cref="Axis"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisProperty =
            DependencyProperty.Register("Axis", typeof(TimelineAxis), typeof(Timeline), new PropertyMetadata(null, OnAxisChanged));

        /// <summary>
        /// Gets/Sets the main axis of the timeline.
        /// </summary>
        public TimelineAxis Axis
        {
            get { return (TimelineAxis)this.GetValue(AxisProperty); }
            set { this.SetValue(AxisProperty, value); }
        }

        /// <summary>
        /// Gets the events shown on the timeline.
        /// </summary>
        public ObservableCollection<EventEntry> Entries
        {
            get { return _entries; }
        }

        /// <summary>
        /// Occurs when the settings of the timeline or its axis cannot be shown, with the reason.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error;

        #endregion //Public Members

        #region Internal Members

        /// <summary>
        /// True once the template has been applied: only then does the axis draw.
        /// </summary>
        internal new bool Initialized
        {
            get { return _initialized; }
        }

        /// <summary>
        /// The scene of the template, above the axis.
        /// </summary>
        internal TimelineScene Scene
        {
            get { return _scene; }
        }

        /// <summary>
        /// Reports an error through the <see cref="Error"/> event, or to the trace listeners when
        /// nobody handles it.
        /// </summary>
        internal void ErrorMessage(Exception exception)
        {
            EventHandler<ErrorEventArgs> handler = this.Error;

            if (handler != null)
                handler(this, new ErrorEventArgs(exception));
            else
                Trace.TraceWarning("{0}", exception.Message);
        }

        /// <summary>
        /// Returns the range the entries cover, from the earliest start to the latest end. With no
        /// entries it is <paramref name="emptyRange"/>; when all entries are at one time, a range
        /// as wide as <paramref name="emptyRange"/> centred on that time.
        /// </summary>
        internal DataRange GetEntriesRange(DataRange emptyRange)
        {
            if (_entries.Count == 0)
                return emptyRange;

            double minimum = _entries.Min(entry => entry.TimeValue);
            double maximum = _entries.Max(entry => entry.EndTimeValue);

            if (minimum < maximum)
                return new DataRange(minimum, maximum);

            double half = (emptyRange.Maximum - emptyRange.Minimum) / 2;

            return new DataRange(minimum - half, maximum + half);
        }

        /// <summary>
        /// Redraws the preview axis after the main axis changed.
        /// </summary>
        internal void ArrangePreview()
        {
            if (_previewAxis != null)
                _previewAxis.Refresh();
        }

        /// <summary>
        /// Redraws the details of the scene: the title of each entry in view that has one, at its
        /// time and edged with its mark's own fill, in rows from the top; and a line at the
        /// selected time when it is in view.
        /// </summary>
        internal void ArrangeDetails()
        {
            if (_scene == null)
                return;

            Canvas details = _scene.DetailsPanel;
            details.Children.Clear();

            TimelineAxis axis = this.Axis;

            if (axis == null || !axis.IsValid)
                return;

            double top = 0;

            foreach (EventEntry entry in axis.VisibleEntries)
            {
                if (!entry.HasTitle())
                    continue;

                IActualFill fillElement = entry.AxisEvent as IActualFill;
                Brush fill = fillElement != null && fillElement.ActualFill != null
                    ? fillElement.ActualFill
                    : entry.AxisEvent != null ? entry.AxisEvent.Fill : this.Foreground;

                Border detail = new Border
                {
                    BorderBrush = fill,
                    BorderThickness = new Thickness(2, 0, 0, 0),
                    Padding = new Thickness(3, 1, 3, 1),
                    Child = new TextBlock { Text = entry.Title }
                };

                Canvas.SetLeft(detail, axis.GetWindowBasedPosition(entry.TimeValue));
                Canvas.SetTop(detail, top);
                details.Children.Add(detail);

                // Rows start again at the top once the scene is full.
                top += DetailRowHeight;
                if (top + DetailRowHeight > _scene.ActualHeight)
                    top = 0;
            }

            double selected = axis.SelectedTimeValue;

            if (selected != double.MinValue && selected >= axis.WindowMinimum && selected <= axis.WindowMaximum)
            {
                Rectangle line = new Rectangle
                {
                    Width = 1,
                    Fill = SystemColors.HighlightBrush
                };

                // The line keeps the scene's full height when the scene is resized.
                line.SetBinding(FrameworkElement.HeightProperty, new Binding("ActualHeight") { Source = _scene });

                Canvas.SetLeft(line, axis.GetWindowBasedPosition(selected));
                details.Children.Add(line);
            }
        }

        #endregion //Internal Members

        #region Overrides

        /// <summary>
        /// Finds the scene and the preview axis of the template, then draws the axis.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _scene = this.GetTemplateChild(SceneElementName) as TimelineScene;

            if (_scene != null)
                _scene.Timeline = this;

            _previewAxis = this.GetTemplateChild(PreviewAxisElementName) as PreviewAxis;

            if (_previewAxis != null)
                _previewAxis.Timeline = this;

            _initialized = _scene != null;

            if (this.Axis != null)
                this.Axis.Refresh();
        }

        /// <summary>
        /// The axis is a logical child of the timeline.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                List<object> children = new List<object>();

                if (this.Axis != null)
                    children.Add(this.Axis);

                return children.GetEnumerator();
            }
        }

        /// <summary>
        /// Zooms the visible window around the time under the mouse: in when the wheel turns away
        /// from the user, out when it turns towards them.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            TimelineAxis axis = this.Axis;

            if (e.Handled || axis == null || !axis.IsValid || e.Delta == 0)
                return;

            UIElement pane = (UIElement)axis.AxisPane ?? axis;

            axis.ZoomWindow(e.GetPosition(pane).X, e.Delta > 0 ? ZoomFactor : 1 / ZoomFactor);
            e.Handled = true;
        }

        #endregion //Overrides

        #region Private Methods

        private static void OnAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Timeline timeline = (Timeline)d;

            TimelineAxis oldAxis = e.OldValue as TimelineAxis;

            if (oldAxis != null)
            {
                oldAxis.Timeline = null;
                timeline.RemoveLogicalChild(oldAxis);
            }

            TimelineAxis newAxis = e.NewValue as TimelineAxis;

            if (newAxis != null)
            {
                timeline.AddLogicalChild(newAxis);
                newAxis.Timeline = timeline;
                newAxis.Refresh();
            }
        }

        #endregion //Private Methods
    }
}

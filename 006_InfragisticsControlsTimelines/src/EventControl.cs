using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// A control that fills an element and keeps the fill it had before it was drawn hollow.
    /// </summary>
    public interface IActualFill
    {
        /// <summary>
        /// Gets/Sets the element's own fill, kept while its Fill shows the hollow fill.
        /// </summary>
        Brush ActualFill { get; set; }
    }

    /// <summary>
    /// The mark of an <see cref="EventEntry"/> on an axis: an <see cref="EventPoint"/> for an
    /// instant, an <see cref="EventSpan"/> for an entry with a duration.
    /// </summary>
    public abstract class EventControl : Control
    {
        /// <summary>
        /// EventPoint and EventSpan take their styles from the theme.
        /// </summary>
        protected EventControl()
        {
            this.DefaultStyleKey = this.GetType();
        }

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Fill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(EventControl), new PropertyMetadata(null));

        /// <summary>
        /// Gets/Sets the brush the mark is filled with.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)this.GetValue(FillProperty); }
            set { this.SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HollowFill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HollowFillProperty =
            DependencyProperty.Register("HollowFill", typeof(Brush), typeof(EventControl), new PropertyMetadata(Brushes.White));

        /// <summary>
        /// Gets/Sets the fill of a mark drawn hollow: on the main axis, the marks of entries that
        /// have a title, whose title the timeline shows in its details.
        /// </summary>
        public Brush HollowFill
        {
            get { return (Brush)this.GetValue(HollowFillProperty); }
            set { this.SetValue(HollowFillProperty, value); }
        }

        #endregion //Dependency Properties

        #region Internal Members

        /// <summary>
        /// The entry the control stands for.
        /// </summary>
        internal EventEntry EventEntry { get; set; }

        /// <summary>
        /// The pixel position of the entry's time on the axis.
        /// </summary>
        internal double Position { get; set; }

        /// <summary>
        /// Takes the entry as data context and works out where on the axis it goes, then asks the
        /// panel to arrange it again.
        /// </summary>
        internal virtual void SetProperties(EventEntry entry, RangeAxis axis)
        {
            this.DataContext = entry;
            this.Position = axis.GetWindowBasedPosition(entry.TimeValue);

            UIElement panel = this.Parent as UIElement;

            if (panel != null)
                panel.InvalidateArrange();
        }

        /// <summary>
        /// The bounds of the control in a panel <paramref name="height"/> pixels high.
        /// </summary>
        internal abstract Rect GetArrangeRect(double height);

        #endregion //Internal Members
    }

    /// <summary>
    /// The mark of an entry with a duration: a bar from its start to its end.
    /// </summary>
    public class EventSpan : EventControl
    {
        /// <summary>
        /// The pixel position of the entry's end on the axis.
        /// </summary>
        internal double EndPosition { get; set; }

        internal override void SetProperties(EventEntry entry, RangeAxis axis)
        {
            this.EndPosition = axis.GetWindowBasedPosition(entry.EndTimeValue);
            base.SetProperties(entry, axis);
        }

        /// <summary>
        /// From the start to the end position, at least a pixel wide.
        /// </summary>
        internal override Rect GetArrangeRect(double height)
        {
            double h = this.DesiredSize.Height;

            return new Rect(this.Position, (height - h) / 2, Math.Max(1, this.EndPosition - this.Position), h);
        }
    }

    /// <summary>
    /// The mark of an instant: a dot centred on its time. Its <see cref="ActualFill"/> outlines it,
    /// so that the dot keeps its colour while drawn hollow.
    /// </summary>
    public class EventPoint : EventControl, IActualFill
    {
        /// <summary>
        /// Identifies the <see cref="ActualFill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualFillProperty =
            DependencyProperty.Register("ActualFill", typeof(Brush), typeof(EventPoint), new PropertyMetadata(null));

        /// <summary>
        /// Gets/Sets the point's own fill, kept while its Fill shows the hollow fill.
        /// </summary>
        public Brush ActualFill
        {
            get { return (Brush)this.GetValue(ActualFillProperty); }
            set { this.SetValue(ActualFillProperty, value); }
        }

        /// <summary>
        /// Centred on the position, at its desired size.
        /// </summary>
        internal override Rect GetArrangeRect(double height)
        {
            Size s = this.DesiredSize;

            return new Rect(this.Position - s.Width / 2, (height - s.Height) / 2, s.Width, s.Height);
        }
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Infragistics.Controls.Timelines;

namespace Infragistics.Controls.Primitives
{
    /// <summary>
    /// The area of a <see cref="Timeline"/> above its axis: the <see cref="StripesPanel"/> at the
    /// back and, over it, the details canvas where the timeline draws the titles of the entries and
    /// the selected-time line.
    /// </summary>
    [DesignTimeVisible(false)]
    public class TimelineScene : Grid
    {
        private readonly StripesPanel _stripesPanel = new StripesPanel();
        private readonly Canvas _detailsPanel = new Canvas();

        /// <summary>
        /// Initializes a new instance of the TimelineScene class.
        /// </summary>
        public TimelineScene()
        {
            this.ClipToBounds = true;
            this.Children.Add(_stripesPanel);
            this.Children.Add(_detailsPanel);
        }

        /// <summary>
        /// The timeline the scene belongs to; set by the timeline.
        /// </summary>
        internal Timeline Timeline { get; set; }

        /// <summary>
        /// Holds the <see cref="Stripe"/>s of the axis.
        /// </summary>
        internal StripesPanel StripesPanel
        {
            get { return _stripesPanel; }
        }

        /// <summary>
        /// Holds the details the timeline draws at axis positions.
        /// </summary>
        internal Canvas DetailsPanel
        {
            get { return _detailsPanel; }
        }
    }

    /// <summary>
    /// A panel used by the <see cref="TimelineScene"/>: it spreads each <see cref="Stripe"/> from
    /// its start to its end on the timeline's axis, over the full height.
    /// </summary>
    [DesignTimeVisible(false)]
    public class StripesPanel : Panel
    {
        /// <summary>
        /// Measures the stripes; the panel takes what it is offered.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in this.Children)
                child.Measure(availableSize);

            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        /// <summary>
        /// Arranges each stripe between the pixel positions of its start and end.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            TimelineScene scene = this.Parent as TimelineScene;
            TimelineAxis axis = scene != null && scene.Timeline != null ? scene.Timeline.Axis : null;

            if (axis == null || !axis.IsValid)
                return finalSize;

            foreach (UIElement child in this.Children)
            {
                Stripe stripe = child as Stripe;

                if (stripe == null)
                    continue;

                double start = axis.GetWindowBasedPosition(stripe.StripeValue);
                double end = axis.GetWindowBasedPosition(stripe.StripeValue + stripe.ActualUnit);

                stripe.Arrange(new Rect(start, 0, Math.Max(0, end - start), finalSize.Height));
            }

            return finalSize;
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// A group of stripes drawn behind the entries of a <see cref="TimelineAxis"/>: a stripe
    /// <see cref="Width"/> units wide every <see cref="Unit"/> units from the start of the range,
    /// shifted by <see cref="UnitOffset"/>.
    /// </summary>
    public class StripeGroup
    {
        /// <summary>
        /// Initializes a new instance of the StripeGroup class.
        /// </summary>
        public StripeGroup()
        {
            this.Width = double.NaN;
            this.StrokeThickness = 1;
        }

        /// <summary>
        /// Gets/Sets the width of each stripe in axis units; NaN or 0 takes the axis interval.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets/Sets the distance between stripe starts in axis units; 0 takes twice the axis interval.
        /// </summary>
        public double Unit { get; set; }

        /// <summary>
        /// Gets/Sets how far every stripe of the group is shifted, in axis units.
        /// </summary>
        public double UnitOffset { get; set; }

        /// <summary>
        /// Gets/Sets the fill of the stripes.
        /// </summary>
        public Brush Fill { get; set; }

        /// <summary>
        /// Gets/Sets the outline of the stripes.
        /// </summary>
        public Brush Stroke { get; set; }

        /// <summary>
        /// Gets/Sets the outline's thickness.
        /// </summary>
        public double StrokeThickness { get; set; }

        /// <summary>
        /// Gets/Sets the style of the stripes.
        /// </summary>
        public Style Style { get; set; }
    }

    /// <summary>
    /// One stripe, from <see cref="StripeValue"/> for <see cref="ActualUnit"/> axis units, the
    /// full height of the timeline's scene.
    /// </summary>
    public class Stripe : Control
    {
        /// <summary>
        /// Initializes a new instance of the Stripe class.
        /// </summary>
        public Stripe()
        {
            this.DefaultStyleKey = typeof(Stripe);
        }

        /// <summary>
        /// Identifies the <see cref="Fill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(Stripe), new PropertyMetadata(null));

        /// <summary>
        /// Gets/Sets the fill of the stripe.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)this.GetValue(FillProperty); }
            set { this.SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Stroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(Stripe), new PropertyMetadata(null));

        /// <summary>
        /// Gets/Sets the outline of the stripe.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)this.GetValue(StrokeProperty); }
            set { this.SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="StrokeThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Stripe), new PropertyMetadata(1D));

        /// <summary>
        /// Gets/Sets the outline's thickness.
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// The axis value the stripe starts at.
        /// </summary>
        internal double StripeValue { get; set; }

        /// <summary>
        /// The width of the stripe in axis units.
        /// </summary>
        internal double ActualUnit { get; set; }
    }
}

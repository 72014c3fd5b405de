using System;
using System.Linq;
using System.Windows;
using Infragistics.Controls.Primitives;
using System.Windows.Controls;
using Infragistics.Controls.Charts;
using System.ComponentModel;


namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// A panel used by the <see cref="AxisPane"/>.
    /// </summary>
    [DesignTimeVisible(false)]
    public class LabelsPanel : Panel
    {
        #region Private Members

        private AxisPane _axisPane;

        #endregion // Private Members

        #region Public Members

        /// <summary>
        /// Gets/Sets the <see cref="AxisPane"/> the panel belongs to.
        /// </summary>
        internal AxisPane AxisPane
        {
            get { return _axisPane; }
            set { _axisPane = value; }
        }

        /// <summary>
        /// Returns the computed size of the children elements of the <see cref="LabelsPanel"/>.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            // A panel may not report an infinite desired size, so an unconstrained dimension is
            // reported as zero.
            if (double.IsInfinity(availableSize.Width))
                availableSize.Width = 0.0;

            if (double.IsInfinity(availableSize.Height))
                availableSize.Height = 0.0;

            // Children are measured without limits. The panel's height is that of the tallest
            // child, and its width is whatever was offered.
            Size tempSize = new Size(Double.MaxValue, Double.MaxValue);
            double maxHeight = 0d;

            foreach (UIElement child in this.Children)
            {
                child.Measure(tempSize);
                maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
            }

            availableSize.Height = maxHeight;
            return availableSize;
        }

        /// <summary>
        /// Sets the size and arrangement of the children elements of the <see cref="LabelsPanel"/>.
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double top = 0.0d, x = 0.0d, width = 0d, height = 0.0d, lastEndPoint = 0d;

            RangeAxis axis = this.AxisPane.Axis;
            if (null == axis ||
                null == axis.Timeline ||
                false == axis.IsValid)
            {
                return finalSize;
            }

            foreach (AxisLabel child in this.Children)
            {
                Size s = child.DesiredSize;

                width = s.Width;

                height = child.DesiredSize.Height;

                // Labels are centred on their value: a 40-pixel label at position 100 spans
                // 80..120.
                x = axis.GetWindowBasedPosition(child.LabelValue) - (width / 2);
                // Cache the end point for the comparison below.
                double endPoint = x + width;

                // Greedy overlap hiding. A label is shown only if it starts after the last shown
                // label ended and fits within the panel. With a previous end of 120, a label
                // starting at 115 is hidden. Since lastEndPoint starts at 0, a label starting at
                // or left of 0 is also hidden.
                if (x > lastEndPoint && endPoint <= finalSize.Width)
                {
                    child.Arrange(new Rect(x, top, width, height));
                    lastEndPoint = endPoint;
                }
                else
                {
                    // Hidden labels are arranged into an empty rect instead of being removed, so
                    // the child collection stays unchanged during arrange.
                    child.Arrange(new Rect(-1, -1, 0, 0));
                }
            }
            return finalSize;
        }

        #endregion // Public Members
    }

    /// <summary>
    /// A panel used by the <see cref="AxisPane"/>.
    /// </summary>
    [DesignTimeVisible(false)]
    public class TickMarksPanel : Panel
    {
        #region Private Members

        private AxisPane _axisPane;

        #endregion // Private Members

        #region Public Members

        /// <summary>
        /// Gets/Sets the <see cref="AxisPane"/> the panel belongs to.
        /// </summary>
        internal AxisPane AxisPane
        {
            get { return _axisPane; }
            set { _axisPane = value; }
        }

        /// <summary>
        /// Returns the computed size of the children elements of the <see cref="TickMarksPanel"/>.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            if (double.IsInfinity(availableSize.Width))
                availableSize.Width = 0.0;

            if (double.IsInfinity(availableSize.Height))
                availableSize.Height = 0.0;

            Size tempSize = new Size(Double.MaxValue, Double.MaxValue);
            double maxHeight = 0d;

            foreach (UIElement child in this.Children)
            {
                child.Measure(tempSize);
                maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
            }
            availableSize.Height = maxHeight;
            return availableSize;
        }

        /// <summary>
        /// Sets the size and arrangement of the children elements of the <see cref="TickMarksPanel"/>.
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double top = 0.0d, x = 0.0d, width = 0.0d, height = 0.0d;

            RangeAxis axis = this.AxisPane.Axis;
            if (null == axis ||
                null == axis.Timeline ||
                false == axis.IsValid)
            {
                return finalSize;
            }

            foreach (Mark child in this.Children)
            {
                Size s = child.DesiredSize;

                width = s.Width;

                height = child.DesiredSize.Height;

                // Centres each tick vertically in the panel.
                top = (finalSize.Height - height) / 2;

                // Ticks are centred horizontally on their value, like labels.
                x = axis.GetWindowBasedPosition(child.MarkValue) - (width / 2);

                child.Arrange(new Rect(x, top, width, height));
            }
            // The reported height is that of the last tick arranged, or 0 when there are none.
            finalSize.Height = height;

            return finalSize;
        }
        #endregion // Public Members
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// A panel used by the <see cref="AxisPane"/>: it holds the <see cref="EventControl"/>s of the
    /// entries in view and puts each where its <see cref="EventControl.SetProperties"/> placed it.
    /// </summary>
    [DesignTimeVisible(false)]
    public class AxisEventsPanel : Panel
    {
        #region Internal Members

        /// <summary>
        /// Gets/Sets the <see cref="AxisPane"/> the panel belongs to.
        /// </summary>
        internal AxisPane AxisPane { get; set; }

        /// <summary>
        /// Makes the children exactly <paramref name="elements"/>: controls no longer in view are
        /// removed, new ones added, and those kept stay in place.
        /// </summary>
        internal void SwitchElements(List<EventControl> elements)
        {
            HashSet<EventControl> wanted = new HashSet<EventControl>(elements);

            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                EventControl child = this.Children[i] as EventControl;

                if (child == null || !wanted.Contains(child))
                    this.Children.RemoveAt(i);
                else
                    wanted.Remove(child);
            }

            foreach (EventControl element in elements)
            {
                if (wanted.Contains(element))
                    this.Children.Add(element);
            }
        }

        #endregion //Internal Members

        #region Overrides

        /// <summary>
        /// Returns the computed size of the children elements of the <see cref="AxisEventsPanel"/>:
        /// the offered width and the height of the tallest child.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (double.IsInfinity(availableSize.Width))
                availableSize.Width = 0.0;

            Size tempSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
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
        /// Arranges each event control at the bounds it works out for itself, centred vertically.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in this.Children)
            {
                EventControl eventControl = child as EventControl;

                if (eventControl != null)
                    eventControl.Arrange(eventControl.GetArrangeRect(finalSize.Height));
            }

            return finalSize;
        }

        #endregion //Overrides
    }
}

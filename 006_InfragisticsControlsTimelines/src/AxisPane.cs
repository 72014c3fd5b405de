/*
 * Draws one range axis: it finds the pane and three panel parts in its template, points each panel
 * back at itself, and refills the panels with tick marks, labels and event controls built from the
 * axis. Setting Axis records whether the axis is a preview axis and applies the pane style if the
 * pane already exists. OnApplyTemplate empties any panels found on an earlier pass before it looks
 * up the new parts, and then calls ArrangeElements. ArrangeElements does nothing until an axis is
 * set and valid; after that it draws tick marks, labels and event entries in that order. An event
 * control is cached on its EventEntry, with one slot for the main axis and another for a preview
 * axis, so redraws reuse controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Automation.Peers;


namespace Infragistics.Controls.Timelines
{
    [TemplatePart(Name = AxisPane.AxisEventsPanelElementName, Type = typeof(AxisEventsPanel))]
    [TemplatePart(Name = AxisPane.LabelsPanelElementName, Type = typeof(LabelsPanel))]
    [TemplatePart(Name = AxisPane.TickMarksPanelElementName, Type = typeof(TickMarksPanel))]
    [TemplatePart(Name = AxisPane.PaneElementName, Type = typeof(Mark))]
    public class AxisPane : Control
    {
        #region Constants
        private const string TickMarksPanelElementName = "TickMarksPanelElement";
        private const string PaneElementName = "PaneElement";
        private const string LabelsPanelElementName = "LabelsPanelElement";
        private const string AxisEventsPanelElementName = "AxisEventsPanelElement";
        #endregion Constants

        #region Private Members
        private RangeAxis _axis;
		private bool _isPreviewAxis;
		private TickMarksPanel _tickMarksPanel;
        private Mark _pane;
        private LabelsPanel _labelsPanel;
        private AxisEventsPanel _axisEventsPanel;

		#endregion //Private Members	
    
		#region Constructor
        /// <summary>
        /// Initializes a new instance of the AxisPane class.
        /// </summary>
        public AxisPane()
        {
            this.DefaultStyleKey = typeof(AxisPane);
        }

		#endregion //Constructor

		#region Internal Members

		/// <summary>
		/// The pane style is applied here only when the template has already been applied;
		/// otherwise OnApplyTemplate applies it once the pane part is found, so either order of
		/// setting Axis and applying the template ends with the style set.
		/// </summary>
		internal RangeAxis Axis
        {
            get { return _axis; }
            set
			{
				_axis = value;

				// This flag decides which cache slot on each EventEntry DrawAxisEntries uses, and
				// whether the fill swap for titled entries is done.
				this.IsPreviewAxis = value is PreviewAxis;

				if (this.Pane != null && _axis != null && _axis.PaneStyle != null)
					this.Pane.Style = _axis.PaneStyle;
			}
        }

		private bool IsPreviewAxis
		{
			get { return _isPreviewAxis; }
			set { _isPreviewAxis = value; }
		}

        internal TickMarksPanel TickMarksPanel 
        {
			get { return _tickMarksPanel; }
			set { _tickMarksPanel = value; }
        }

        internal Mark Pane
        {
            get { return _pane; }
            set { _pane = value; }
        }

        internal LabelsPanel LabelsPanel
        {
            get { return _labelsPanel; }
            set { _labelsPanel = value; }
        }

        internal AxisEventsPanel AxisEventsPanel
        {
            get { return _axisEventsPanel; }
            set { _axisEventsPanel = value; }
        }
		#endregion //Internal Members

		#region Overrides
		/// <summary>
        /// Called when apply template is called.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

			this.Pane = this.GetTemplateChild(AxisPane.PaneElementName) as Mark;

			if (this.Axis != null && this.Axis.PaneStyle != null )
			{
				this.Pane.Style = this.Axis.PaneStyle;                
			}
			
			// We need to address the possibility that this method can be called more than once.
			if (this.TickMarksPanel != null)
			{
				// Children of a panel from an earlier template are cleared before the field is
				// replaced, so marks from the old template are not left in a panel this control no
				// longer manages.
				this.TickMarksPanel.Children.Clear();
			}

			this.TickMarksPanel = this.GetTemplateChild(TickMarksPanelElementName) as TickMarksPanel;

			if (this.TickMarksPanel != null)
			{
				this.TickMarksPanel.AxisPane = this;
			}
			
			if (this.LabelsPanel != null)
			{
				this.LabelsPanel.Children.Clear();
			}

			this.LabelsPanel = this.GetTemplateChild(LabelsPanelElementName) as LabelsPanel;

			if (this.LabelsPanel != null)
			{
				this.LabelsPanel.AxisPane = this;
			}			
            
			if (this.AxisEventsPanel != null)
			{
				this.AxisEventsPanel.Children.Clear();
			}

			this.AxisEventsPanel = this.GetTemplateChild(AxisEventsPanelElementName) as AxisEventsPanel;

			if (this.AxisEventsPanel != null)
			{
				this.AxisEventsPanel.AxisPane = this;
			}

            // Runs after all parts are looked up, because each Draw method works on the panels
            // directly.
            this.ArrangeElements();
        }
		#endregion //Overrides	    

        #region Private/Internal Methods

        #region ArrangeElements

        internal void ArrangeElements()
        {
			// The Draw methods below read Axis without checking it, so this guard is what keeps
			// them from running with no axis or an invalid range.
			if (null == this.Axis  || false == this.Axis.IsValid)
                return;


            DrawTickMarks();
            DrawLabels();
            DrawAxisEntries();
        }
        #endregion //ArrangeElements

		#region DrawTickMarks


		/// <summary>
		/// Minor marks are added before major marks. A value is kept only if it lies in the window,
		/// bounds included. Example: window 10 to 50 and minor intervals 0, 5, …, 60 give nine
		/// minor marks, 10 through 50.
		/// </summary>
		internal void DrawTickMarks()
		{
			this.TickMarksPanel.Children.Clear();

			if (this.Axis.ShowMinorTickMarks == true)
			{
				IEnumerable<double> intervals = this.Axis.GetMinorTickMarkIntervals();

				foreach (double value in intervals)
				{

					if (!(value < this.Axis.WindowMinimum) && !(value > this.Axis.WindowMaximum))
					{
						Mark tickElement = new Mark();

						if (this.Axis.MinorTickMarkStyle != null)
							tickElement.Style = this.Axis.MinorTickMarkStyle;

						tickElement.MarkValue = value;

						this.TickMarksPanel.Children.Add(tickElement);
					}
				}
			}

			if (this.Axis.ShowMajorTickMarks == true)
			{
				IEnumerable<double> intervals = this.Axis.GetMajorTickMarkIntervals();

				foreach (double value in intervals)
				{

					if (!(value < this.Axis.WindowMinimum) && !(value > this.Axis.WindowMaximum))
					{
						Mark tickElement = new Mark();

						if (this.Axis.MajorTickMarkStyle != null)
							tickElement.Style = this.Axis.MajorTickMarkStyle;

						tickElement.MarkValue = value;

						this.TickMarksPanel.Children.Add(tickElement);
					}
				}
			}
		}

		#endregion //DrawTickMarks
        
		#region DrawLabels
        
        /// <summary>
        /// The panel is cleared before the ShowLabels check, so turning labels off removes the
        /// labels that are already drawn.
        /// </summary>
        internal void DrawLabels()
        {
            this.LabelsPanel.Children.Clear();

            if (this.Axis.ShowLabels == false)
                return;

            IEnumerable<double> intervals = this.Axis.GetLabelIntervals();

            foreach (double value in intervals)
            {
                if (!(value < this.Axis.WindowMinimum) && !(value > this.Axis.WindowMaximum))
                {
                    AxisLabel axisLabel = new AxisLabel();

					object labelValue = value;

					// On a DateTime axis the label content gets the converted date, while
					// LabelValue stays the raw double that LabelsPanel turns into a pixel
					// position.
					if (DataType.DateTime == this.Axis.DataType)
						labelValue = DateTimeHelper.FromDouble(value);

					this.Axis.SetLabelProperties(axisLabel, labelValue);

                    axisLabel.LabelValue = value;

                    this.LabelsPanel.Children.Add(axisLabel);
                }
            }
        }
        #endregion //DrawLabels

        #region DrawAxisEntries

        /// <summary>
        /// Visible entries are first turned into controls, dropping any that fall outside the
        /// panel's pixel width. The whole list goes to the panel, and only then are properties,
        /// tooltips and fills set on each control.
        /// </summary>
        private void DrawAxisEntries()
        {
            // Cache the list of visible entries.
            IEnumerable<EventEntry> visibleEntries = this.Axis.VisibleEntries;

            List<EventControl> axisEntries = new List<EventControl>();

            if (!this.IsPreviewAxis)
            {
                foreach (EventEntry entry in visibleEntries)
                {
                    EventControl axisEntry = this.AddAxisEntry(entry);

                    if (axisEntry != null)
                    {
                        axisEntries.Add(axisEntry);
                    }
                }
            }
            else
            {
                foreach (EventEntry entry in visibleEntries)
                {
                    EventControl axisEntry = this.AddPreviewAxisEntry(entry);

                    if (axisEntry != null)
                    {
                        axisEntries.Add(axisEntry);
                    }
                }
            }

            this.AxisEventsPanel.SwitchElements(axisEntries);

			foreach (EventControl axisEntry in axisEntries)
			{
				axisEntry.SetProperties(axisEntry.EventEntry, this.Axis);

				SetToolTip(axisEntry, axisEntry.EventEntry);

				// Make sure that the ActualFill and HollowFill are set if we are showing the axis.
				if (!this.IsPreviewAxis)
				{
					// ActualFill is recorded only while it is still null, so it keeps the first,
					// original fill. Later redraws, after Fill has been replaced by HollowFill for
					// titled entries, therefore do not overwrite it with the hollow brush.
					IActualFill fillElement = axisEntry as IActualFill;

					if (fillElement != null)
					{
						if (fillElement.ActualFill == null)
							fillElement.ActualFill = axisEntry.Fill;

						if (axisEntry.EventEntry != null && axisEntry.EventEntry.HasTitle())
							axisEntry.Fill = axisEntry.HollowFill;
					}
				}
			}
        }

        /// <summary>
        /// Positions are in pixels relative to the window. A span is kept if any part overlaps 0 to
        /// the panel width: at width 300, a span from -50 to 20 is kept, but a point at -1 is
        /// dropped. A new EventSpan or EventPoint is created only when the entry has no cached
        /// control. A cached control is reused as it is, whatever the entry's IsSpan value.
        /// </summary>
        private EventControl AddAxisEntry(EventEntry entry)
        {
            EventControl axisEvent = entry.AxisEvent;

			// Cache the position since we may need it from more than one place.
			double position = this.Axis.GetWindowBasedPosition( entry.TimeValue );

			// Cache the width, or else it would be calculated multiple times.
			double axisWidth = this.AxisEventsPanel.ActualWidth;

            if (entry.IsSpan == true)
            {
				double endPosition = this.Axis.GetWindowBasedPosition(entry.EndTimeValue);

				if (endPosition < 0 || position > axisWidth)
					return null;

                if (axisEvent == null)
                {
                    axisEvent = new EventSpan();
                }
            }
            else
            {
				if (position < 0 || position > axisWidth)
                    return null;

                if (axisEvent == null)
                {
                    axisEvent = new EventPoint();
                }
            }

            // Storing the control on the entry lets the next redraw reuse it rather than create a
            // new one.
            entry.AxisEvent = axisEvent;
            axisEvent.EventEntry = entry;
            return axisEvent;
        }

        /// <summary>
        /// Uses the same rules as AddAxisEntry, but caches in PreviewAxisEvent, so one entry can be
        /// shown on both axes with two separate controls.
        /// </summary>
        private EventControl AddPreviewAxisEntry(EventEntry entry)
        {
            EventControl axisEvent = entry.PreviewAxisEvent;

			// Cache the position since we may need it from more than one place.
			double position = this.Axis.GetWindowBasedPosition( entry.TimeValue );

			// Cache the width, or else it would be calculated multiple times.
			double axisWidth = this.AxisEventsPanel.ActualWidth;

            if (entry.IsSpan == true)
            {
				double endPosition = this.Axis.GetWindowBasedPosition(entry.EndTimeValue);

				if (endPosition < 0 || position > axisWidth)
					return null;

                if (axisEvent == null)
                {                    
                    axisEvent = new EventSpan();
                }
            }
            else
            {
				if (position < 0 || position > axisWidth)
					return null;

                if (axisEvent == null)
                {
                    axisEvent = new EventPoint();
                }
            }

            entry.PreviewAxisEvent = axisEvent;                        
            axisEvent.EventEntry = entry;
            return axisEvent;
        }

        #endregion //DrawAxisEntries

        #region SetToolTip
		// Pass in the EventEntry as well so we can create the binding on the actual source
		// and not the element.
		private static void SetToolTip(FrameworkElement element, EventEntry eventEntry)
		{
			// Any old tooltip content is detached from its ToolTip host before the new binding is
			// made.
			if (eventEntry.ToolTip != null)
				ClearTooltip(eventEntry.ToolTip);

			// The binding reads the entry's ToolTip property, so later changes to that property
			// reach the control.
			element.SetBinding(ToolTipService.ToolTipProperty, new Binding("ToolTip") { Source = eventEntry });
		}

		/// <summary>
		/// Acts only when the content is a FrameworkElement whose parent is a ToolTip; clearing
		/// that ToolTip's Content frees the element so another tooltip can host it.
		/// </summary>
		private static void ClearTooltip(object toolTipContent)
		{
			FrameworkElement element = toolTipContent as FrameworkElement;
			if (element != null && element.Parent != null)
			{
				ToolTip toolTip = element.Parent as ToolTip;
				if (toolTip != null)
				{
					toolTip.Content = null;
				}
			}
		}

        #endregion //SetToolTip

        #endregion
    }
}

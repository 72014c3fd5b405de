using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Infragistics.Controls
{
	/// <summary>
	/// The XamOverviewPlusDetailPane control provides a thumbnail view of a Mosaic surface that allows the user to navigate around a Mosaic surface.
	/// </summary>
	[TemplateVisualState(Name = StateCompact, GroupName = SizeStates)]
	[TemplateVisualState(Name = StateFull, GroupName = SizeStates)]
	[TemplateVisualState(Name = StateMinimal, GroupName = SizeStates)]
	[StyleTypedProperty(Property = WindowStylePropertyName, StyleTargetType = typeof(Path))]
	[StyleTypedProperty(Property = PreviewStylePropertyName, StyleTargetType = typeof(Path))]
	[TemplatePart(Name = ContentPresenterElementName, Type = typeof(ContentPresenter))]
	public class XamOverviewPlusDetailPane : Control, INotifyPropertyChanged
	{
		#region Constants

		/// <summary>
		/// Default upper slider bound when the viewer gives no maximum zoom level.
		/// </summary>
		private const double MaxZoom = 2d;
		private const string SizeStates = "SizeStates";
		private const string StateFull = "Full";
		private const string StateMinimal = "Minimal";
		private const string StateCompact = "Compact";
		private const string RootElementName = "Root";
		private const string ContentPresenterElementName = "ContentPresenter";
		private const string ZoomOutName = "ZoomOut";
		private const string ZoomLevelName = "ZoomLevel";
		private const string ZoomInName = "ZoomIn";
		private const string ZoomTo100Name = "ZoomTo100";
		private const string ScaleToFitName = "ScaleToFit";
		private const string ImmediatePropertyName = "Immediate";
		private const string WorldPropertyName = "World";
		private const string WorldStylePropertyName = "WorldStyle";
		private const string WindowPropertyName = "Window";
		private const string WindowStylePropertyName = "WindowStyle";
		private const string PreviewPropertyName = "Preview";
		private const string PreviewStylePropertyName = "PreviewStyle";

		#endregion // Constants

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="XamOverviewPlusDetailPane"/> class.
		/// </summary>
		public XamOverviewPlusDetailPane()
		{
			DefaultStyleKey = typeof(XamOverviewPlusDetailPane);

			RootCanvas = new Canvas();
			// The canvas does not take hits, so pointer input goes to the control itself and the
			// mouse overrides get it. The world path's own hit-test flag does not change that.
			RootCanvas.IsHitTestVisible = false;
			// Any canvas resize changes the world-to-canvas mapping, so a redraw is scheduled.
			RootCanvas.SizeChanged += (object o, SizeChangedEventArgs e) => { Refresh(); };

			PreviewImage = new Image();
			RootCanvas.Children.Add(PreviewImage);

			WorldPath = new Path();
			WorldPath.IsHitTestVisible = true;
			WorldPath.Data = new RectangleGeometry();
			WorldPath.SetBinding(Path.StyleProperty, new Binding(WorldStylePropertyName) { Source = this });
			RootCanvas.Children.Add(WorldPath);

			WindowPath = new Path();
			WindowPath.IsHitTestVisible = false;
			WindowPath.Data = new GeometryGroup();
			WindowPath.Clip = new RectangleGeometry();
			WindowPath.SetBinding(Path.StyleProperty, new Binding(WindowStylePropertyName) { Source = this });
			(WindowPath.Data as GeometryGroup).Children.Add(new RectangleGeometry());
			(WindowPath.Data as GeometryGroup).Children.Add(new RectangleGeometry());
			RootCanvas.Children.Add(WindowPath);

			PreviewPath = new Path();
			PreviewPath.IsHitTestVisible = false;
			PreviewPath.Data = new GeometryGroup();
			PreviewPath.Clip = new RectangleGeometry();
			PreviewPath.SetBinding(Path.StyleProperty, new Binding(PreviewStylePropertyName) { Source = this });
			(PreviewPath.Data as GeometryGroup).Children.Add(new RectangleGeometry());
			(PreviewPath.Data as GeometryGroup).Children.Add(new RectangleGeometry());
			RootCanvas.Children.Add(PreviewPath);

			// These private properties mirror the alignments only so that a change to either one
			// calls SetRenderOrigin.
			this.SetBinding(InnerHorizontalAlignmentProperty, new Binding("HorizontalAlignment") { Source = this });
			this.SetBinding(InnerVerticalAlignmentProperty, new Binding("VerticalAlignment") { Source = this });
		}

		#endregion // Constructor

		#region Public Events

		#region WindowChanging

		/// <summary>
		/// Occurs when the window is changing.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<Rect>> WindowChanging;

		/// <summary>
		/// Called when window is changing.
		/// </summary>
		/// <param name="e">
		/// <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected virtual void OnWindowChanging(PropertyChangedEventArgs<Rect> e)
		{
			// The null check comes before any use so that neither Window nor listeners get a null
			// value.
			if (e == null)
				throw new ArgumentNullException();

			// With Immediate on, the control applies the new window itself before listeners run,
			// so handlers see Window already equal to NewValue.
			if (Immediate)
				Window = e.NewValue;

			if (WindowChanging != null)
				WindowChanging(this, e);
		}

		#endregion // WindowChanging

		#region WindowChanged

		/// <summary>
		/// Occurs when the window has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<Rect>> WindowChanged;

		/// <summary>
		/// Called when the window has changed.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnWindowChanged(PropertyChangedEventArgs<Rect> e)
		{
			if (WindowChanged != null)
				this.WindowChanged(this, e);
		}

		#endregion // WindowChanged

		#endregion // Public Events

		#region Public Properties

		#region Immediate

		/// <summary>
		/// Identifies the <see cref="Immediate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ImmediateProperty = DependencyProperty.Register("Immediate", typeof(bool), typeof(XamOverviewPlusDetailPane), new PropertyMetadata(true, (System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) => { (sender as XamOverviewPlusDetailPane).OnPropertyChanged(new PropertyChangedEventArgs<bool>(ImmediatePropertyName, (bool)e.OldValue, (bool)e.NewValue)); }));

		/// <summary>
		/// Gets or sets a value indicating whether the window rectangle will be immediately updated as the user drags the mouse. 
		/// </summary>
		public bool Immediate
		{
			get { return (bool)GetValue(ImmediateProperty); }
			set { SetValue(ImmediateProperty, value); }
		}

		#endregion // Immpediate

		#region World

		/// <summary>
		/// Identifies the <see cref="World"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WorldProperty = DependencyProperty.Register("World", typeof(Rect), typeof(XamOverviewPlusDetailPane), new PropertyMetadata(Rect.Empty, (System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) => { (sender as XamOverviewPlusDetailPane).OnPropertyChanged(new PropertyChangedEventArgs<Rect>(WorldPropertyName, (Rect)e.OldValue, (Rect)e.NewValue)); }));

		/// <summary>
		/// Gets or sets the coordinates and the dimensions of the world as an <see cref="Rectangle"/>. 
		/// </summary>
		public Rect World
		{
			get { return (Rect)GetValue(WorldProperty); }
			set { SetValue(WorldProperty, value); }
		}

		#endregion // World

		#region WorldStyle

		/// <summary>
		/// Identifies the <see cref="WorldStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WorldStyleProperty = DependencyProperty.Register("WorldStyle", typeof(Style), typeof(XamOverviewPlusDetailPane), new PropertyMetadata((System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) => { (sender as XamOverviewPlusDetailPane).OnPropertyChanged(new PropertyChangedEventArgs<Style>(WorldStylePropertyName, e.OldValue as Style, e.NewValue as Style)); }));

		/// <summary>
		/// Gets or sets the style used for the world.
		/// </summary>
		public Style WorldStyle
		{
			get { return (Style)GetValue(WorldStyleProperty); }
			set { SetValue(WorldStyleProperty, value); }
		}

		#endregion // WorldStyle

		#region Window

		/// <summary>
		/// Identifies the <see cref="Window"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WindowProperty = DependencyProperty.Register("Window", typeof(Rect), typeof(XamOverviewPlusDetailPane), new PropertyMetadata(Rect.Empty, (System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) => { (sender as XamOverviewPlusDetailPane).OnPropertyChanged(new PropertyChangedEventArgs<Rect>(WindowPropertyName, (Rect)e.OldValue, (Rect)e.NewValue)); }));

		/// <summary>
		/// Gets or sets the coordinates and the dimensions of the window as an <see cref="Rectangle"/>. 
		/// </summary>
		public Rect Window
		{
			get { return (Rect)GetValue(WindowProperty); }
			set { SetValue(WindowProperty, value); }
		}

		#endregion // Window

		#region WindowStyle

		/// <summary>
		/// Identifies the <see cref="WindowStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WindowStyleProperty = DependencyProperty.Register("WindowStyle", typeof(Style), typeof(XamOverviewPlusDetailPane), new PropertyMetadata((System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) => { (sender as XamOverviewPlusDetailPane).OnPropertyChanged(new PropertyChangedEventArgs<Style>(WindowStylePropertyName, e.OldValue as Style, e.NewValue as Style)); }));

		/// <summary>
		/// Gets or sets the style used for the window.
		/// </summary>
		public Style WindowStyle
		{
			get { return (Style)GetValue(WindowStyleProperty); }
			set { SetValue(WindowStyleProperty, value); }
		}

		#endregion // WindowStyle

		#region Preview

		/// <summary>
		/// Identifies the <see cref="Preview"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PreviewProperty = DependencyProperty.Register("Preview", typeof(Rect), typeof(XamOverviewPlusDetailPane), new PropertyMetadata(Rect.Empty, (System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) => { (sender as XamOverviewPlusDetailPane).OnPropertyChanged(new PropertyChangedEventArgs<Rect>(PreviewPropertyName, (Rect)e.OldValue, (Rect)e.NewValue)); }));

		/// <summary>
		/// Gets or sets the relative coordinates and the dimensions of the preview as an <see cref="Rectangle"/>. 
		/// </summary>
		public Rect Preview
		{
			get { return (Rect)GetValue(PreviewProperty); }
			set { SetValue(PreviewProperty, value); }
		}

		#endregion // Preview

		#region PreviewStyle

		/// <summary>
		/// Identifies the <see cref="PreviewStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PreviewStyleProperty = DependencyProperty.Register("PreviewStyle", typeof(Style), typeof(XamOverviewPlusDetailPane), new PropertyMetadata((System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) => { (sender as XamOverviewPlusDetailPane).OnPropertyChanged(new PropertyChangedEventArgs<Style>(PreviewStylePropertyName, e.OldValue as Style, e.NewValue as Style)); }));

		/// <summary>
		/// Gets or sets the style used for the preview.
		/// </summary>
		public Style PreviewStyle
		{
			get { return (Style)GetValue(PreviewStyleProperty); }
			set { SetValue(PreviewStyleProperty, value); }
		}

		#endregion // PreviewStyle

		#region ShrinkToThumbnail

		/// <summary>
		/// Identifies the <see cref="ShrinkToThumbnail"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ShrinkToThumbnailProperty =
			DependencyProperty.Register("ShrinkToThumbnail", typeof(bool), typeof(XamOverviewPlusDetailPane), new PropertyMetadata(true, OnShrinkToThumbnailChanged));

		/// <summary>
		/// Returns or sets whether the element shrinks to a thumbnail.
		/// </summary>
		public bool ShrinkToThumbnail
		{
			get { return (bool)this.GetValue(XamOverviewPlusDetailPane.ShrinkToThumbnailProperty); }
			set { this.SetValue(XamOverviewPlusDetailPane.ShrinkToThumbnailProperty, value); }
		}

		private static void OnShrinkToThumbnailChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((XamOverviewPlusDetailPane)d).OnShrinkToThumbnailChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		/// <summary>
		/// Invoked when the value of the <see cref="ShrinkToThumbnail"/> property has changed.
		/// </summary>
		/// <param name="oldValue">Old value</param>
		/// <param name="newValue">New value</param>
		protected virtual void OnShrinkToThumbnailChanged(bool oldValue, bool newValue)
		{
		}

		#endregion // ShrinkToThumbnail

		#region Mode

		/// <summary>
		/// Identifies the <see cref="Mode"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ModeProperty =
			DependencyProperty.Register("Mode", typeof(OverviewPlusDetailPaneMode), typeof(XamOverviewPlusDetailPane), new PropertyMetadata(OverviewPlusDetailPaneMode.Minimal, OnModeChanged));

		/// <summary>
		/// Returns or sets the display mode of the view.
		/// </summary>
		public OverviewPlusDetailPaneMode Mode
		{
			get { return (OverviewPlusDetailPaneMode)this.GetValue(XamOverviewPlusDetailPane.ModeProperty); }
			set { this.SetValue(XamOverviewPlusDetailPane.ModeProperty, value); }
		}

		private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((XamOverviewPlusDetailPane)d).OnModeChanged((OverviewPlusDetailPaneMode)e.OldValue, (OverviewPlusDetailPaneMode)e.NewValue);
		}

		/// <summary>
		/// Invoked when the value of the <see cref="Mode"/> property has changed.
		/// </summary>
		/// <param name="oldValue">Old value</param>
		/// <param name="newValue">New value</param>
		protected virtual void OnModeChanged(OverviewPlusDetailPaneMode oldValue, OverviewPlusDetailPaneMode newValue)
		{
			switch (newValue)
			{
				default:
					break;
				case OverviewPlusDetailPaneMode.Full:
					VisualStateManager.GoToState(this, StateFull, false);
					break;
				case OverviewPlusDetailPaneMode.Compact:
					VisualStateManager.GoToState(this, StateCompact, false);
					break;
				case OverviewPlusDetailPaneMode.Minimal:
					VisualStateManager.GoToState(this, StateMinimal, false);
					break;
			}
		}

		#endregion // Mode

		#region SurfaceViewer

		private SurfaceViewer _surfaceViewer;

		/// <summary>
		/// Gets or sets the <see cref="SurfaceViewer"/> which is responsible to view (a subset of) the world and on which the preview will be displayed.
		/// </summary>
		public SurfaceViewer SurfaceViewer
		{
			get { return _surfaceViewer; }
			// Setting the viewer rebinds the zoom slider when the slider already exists.
			internal set
			{
				_surfaceViewer = value;
				SetBindings();
			}
		}

		#endregion // SurfaceViewer
		
		#region PreviewImage

		private Image _previewImage;

		/// <summary>
		/// Gets the image which displays the preview.
		/// </summary>
		public Image PreviewImage
		{
			get { return _previewImage; }
			private set { _previewImage = value; }
		}

		#endregion // PreviewImage

		#region InnerHorizontalAlignment

		/// <summary>
		/// Identifies the <see cref="InnerHorizontalAlignment"/> dependency property
		/// </summary>
		private static readonly DependencyProperty InnerHorizontalAlignmentProperty =
			DependencyProperty.Register("InnerHorizontalAlignment", typeof(HorizontalAlignment), typeof(XamOverviewPlusDetailPane), new PropertyMetadata(HorizontalAlignment.Stretch, OnInnerHorizontalAlignmentChanged));

		/// <summary>
		/// Gets or sets the horizontal alignment mirrored from the control's own HorizontalAlignment.
		/// </summary>
		private HorizontalAlignment InnerHorizontalAlignment
		{
			get { return (HorizontalAlignment)this.GetValue(XamOverviewPlusDetailPane.InnerHorizontalAlignmentProperty); }
			set { this.SetValue(XamOverviewPlusDetailPane.InnerHorizontalAlignmentProperty, value); }
		}

		private static void OnInnerHorizontalAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((XamOverviewPlusDetailPane)d).OnInnerHorizontalAlignmentChanged((HorizontalAlignment)e.OldValue, (HorizontalAlignment)e.NewValue);
		}

		/// <summary>
		/// Invoked when the value of the <see cref="InnerHorizontalAlignment"/> property has changed.
		/// </summary>
		/// <param name="oldValue">Old value</param>
		/// <param name="newValue">New value</param>
		private void OnInnerHorizontalAlignmentChanged(HorizontalAlignment oldValue, HorizontalAlignment newValue)
		{
			SetRenderOrigin();
		}

		#endregion // InnerHorizontalAlignment

		#region InnerVerticalAlignment

		/// <summary>
		/// Identifies the <see cref="InnerVerticalAlignment"/> dependency property
		/// </summary>
		private static readonly DependencyProperty InnerVerticalAlignmentProperty =
			DependencyProperty.Register("InnerVerticalAlignment", typeof(VerticalAlignment), typeof(XamOverviewPlusDetailPane), new PropertyMetadata(VerticalAlignment.Stretch, OnInnerVerticalAlignmentChanged));

		/// <summary>
		/// Gets or sets the vertical alignment mirrored from the control's own VerticalAlignment.
		/// </summary>
		private VerticalAlignment InnerVerticalAlignment
		{
			get { return (VerticalAlignment)this.GetValue(XamOverviewPlusDetailPane.InnerVerticalAlignmentProperty); }
			set { this.SetValue(XamOverviewPlusDetailPane.InnerVerticalAlignmentProperty, value); }
		}

		private static void OnInnerVerticalAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((XamOverviewPlusDetailPane)d).OnInnerVerticalAlignmentChanged((VerticalAlignment)e.OldValue, (VerticalAlignment)e.NewValue);
		}

		/// <summary>
		/// Invoked when the value of the <see cref="InnerVerticalAlignment"/> property has changed.
		/// </summary>
		/// <param name="oldValue">Old value</param>
		/// <param name="newValue">New value</param>
		private void OnInnerVerticalAlignmentChanged(VerticalAlignment oldValue, VerticalAlignment newValue)
		{
			SetRenderOrigin();
		}

		#endregion // InnerVerticalAlignment

		#region VisualStateMinimal

		private VisualState VisualStateMinimal { get; set; }

		#endregion // VisualStateMinimal

		#region OpacityAnimaiton

		private DoubleAnimation OpacityAnimaiton { get; set; }

		#endregion // OpacityAnimaiton

		#region WidthAnimaiton

		private DoubleAnimation WidthAnimaiton { get; set; }

		#endregion // WidthAnimaiton

		#region HeightAnimaiton

		private DoubleAnimation HeightAnimaiton { get; set; }

		#endregion // HeightAnimaiton

		#region RootElement

		private FrameworkElement RootElement { get; set; }

		#endregion // RootElement

		#region ContentPresenter

		private ContentPresenter _contentPresenter;

		private ContentPresenter ContentPresenter
		{
			get { return _contentPresenter; }
			set
			{
				if (_contentPresenter != value)
				{
					if (_contentPresenter != null)
						_contentPresenter.Content = null;
					_contentPresenter = value;
					if (_contentPresenter != null)
						_contentPresenter.Content = RootCanvas;
				}
			}
		}

		#endregion // ContentPresenter

		#endregion // Public Properties

		#region Private Properties

		#region Viewport

		/// <summary>
		/// Empty when either canvas dimension is zero; all coordinate mapping depends on this.
		/// </summary>
		private Rect Viewport { get { return RootCanvas.ActualWidth * RootCanvas.ActualHeight > 0 ? new Rect(0, 0, RootCanvas.ActualWidth, RootCanvas.ActualHeight) : Rect.Empty; } }

		#endregion // Viewport

		#region RefreshPending

		private bool RefreshPending { get; set; }

		#endregion // RefreshPending

		#region IsPanning

		private bool IsPanning { get; set; }

		#endregion // IsPanning

		#region Anchor

		private Point Anchor { get; set; }

		#endregion // Anchor

		#region RootCanvas

		private Canvas RootCanvas { get; set; }

		#endregion // RootCanvas

		#region WorldPath

		private Path WorldPath { get; set; }

		#endregion // WorldPath

		#region WindowPath

		private Path WindowPath { get; set; }

		#endregion // WindowPath

		#region PreviewPath

		private Path PreviewPath { get; set; }

		#endregion // PreviewPath

		#region ButtonZoomOut

		private ButtonBase ButtonZoomOut { get; set; }

		#endregion // ButtonZoomOut

		#region SliderZoomLevel

		private Slider SliderZoomLevel { get; set; }

		#endregion // SliderZoomLevel

		#region ButtonZoomIn

		private ButtonBase ButtonZoomIn { get; set; }

		#endregion // ButtonZoomIn

		#region ButtonZoomTo100

		private ButtonBase ButtonZoomTo100 { get; set; }

		#endregion // ButtonZoomTo100

		#region ButtonScaleToFit

		private ButtonBase ButtonScaleToFit { get; set; }

		#endregion // ButtonScaleToFit

		#endregion // Private Properties

		#region Protected Method

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Assigning the presenter moves RootCanvas into it. The old presenter's content is
			// cleared first, because the canvas can have only one parent.
			this.ContentPresenter = this.GetTemplateChild(ContentPresenterElementName) as ContentPresenter;
			// Handlers are detached from the previous template's buttons before the new parts are
			// looked up, so a reapplied template never leaves duplicate or stale subscriptions.
			if (ButtonZoomIn != null)
				ButtonZoomIn.Click -= ButtonZoomIn_Click;
			ButtonZoomIn = this.GetTemplateChild(ZoomInName) as ButtonBase;
			if (ButtonZoomIn != null)
				ButtonZoomIn.Click += ButtonZoomIn_Click;
			if (ButtonZoomOut != null)
				ButtonZoomOut.Click -= ButtonZoomOut_Click;
			ButtonZoomOut = this.GetTemplateChild(ZoomOutName) as ButtonBase;
			if (ButtonZoomOut != null)
				ButtonZoomOut.Click += ButtonZoomOut_Click;
			if (ButtonZoomTo100 != null)
				ButtonZoomTo100.Click -= ButtonZoomTo100_Click;
			ButtonZoomTo100 = this.GetTemplateChild(ZoomTo100Name) as ButtonBase;
			if (ButtonZoomTo100 != null)
				ButtonZoomTo100.Click += ButtonZoomTo100_Click;
			if (ButtonScaleToFit != null)
				ButtonScaleToFit.Click -= ButtonScaleToFit_Click;
			ButtonScaleToFit = this.GetTemplateChild(ScaleToFitName) as ButtonBase;
			if (ButtonScaleToFit != null)
				ButtonScaleToFit.Click += ButtonScaleToFit_Click;
			SliderZoomLevel = this.GetTemplateChild(ZoomLevelName) as Slider;

			RootElement = this.GetTemplateChild(RootElementName) as FrameworkElement;
			// The Minimal state of the SizeStates group is looked up and kept. The break leaves
			// only the inner loop.
			foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(RootElement))
				if (group.Name == SizeStates)
					foreach (VisualState state in group.States)
						if (state.Name == StateMinimal)
						{
							VisualStateMinimal = state;
							break;
						}
			SetBindings();
			Refresh();
			SetRenderOrigin();

			// When shrinking is on, the pane always starts minimal after a template is applied.
			// GoToState is also called directly, because setting Mode to a value it already has
			// raises no change.
			if (ShrinkToThumbnail)
			{
				Mode = OverviewPlusDetailPaneMode.Minimal;
				VisualStateManager.GoToState(this, StateMinimal, false);
			}
		}

		/// <summary>
		/// Measures the control, keeping the aspect ratio of the world when a dimension is unconstrained.
		/// </summary>
		/// <param name="availableSize">The available size.</param>
		/// <returns>The desired size.</returns>
		protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
		{
			double width = availableSize.Width, height = availableSize.Height;
			// Aspect ratio of the world, or 1 when there is none. It is used to give an
			// unconstrained dimension a matching size.
			double ar = World.IsEmpty ? 1 : World.Width / World.Height;
			if (Double.IsInfinity(height))
			{
				if (Double.IsInfinity(width))
					width = 128;
				height = width / ar;
			}
			else if (Double.IsInfinity(width))
				width = height * ar;
			return new Size(width, height);
		}

		/// <summary>
		/// Provides handling for the MouseEnter event.
		/// </summary>
		/// <param name="e">Event data for the event.</param>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			// When shrinking is on, hovering expands the pane to Full and leaving returns it to
			// Minimal. Otherwise Mode is left as the caller set it.
			if (ShrinkToThumbnail)
				Mode = OverviewPlusDetailPaneMode.Full;
		}

		/// <summary>
		/// Provides handling for the MouseLeave event.
		/// </summary>
		/// <param name="e">Event data for the event.</param>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if (ShrinkToThumbnail)
				Mode = OverviewPlusDetailPaneMode.Minimal;
		}

		/// <summary>
		/// Provides class handling for the KeyDown routed event that occurs when the user presses a key while this element has keyboard focus.
		/// </summary>
		/// <param name="e">The event data for the <see cref="E:System.Windows.Controls.Control.KeyDown"/> event.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			switch (e.Key)
			{
				case Key.Escape:
					if (IsPanning)
					{
						// Escape ends the pan without raising WindowChanged. Window changes
						// already made while Immediate was true are not undone.
						ReleaseMouseCapture();
						IsPanning = false;
						// Clearing Preview hides the preview frame on the next refresh.
						Preview = Rect.Empty;
						e.Handled = true;
					}
					break;
			}
		}

		/// <summary>
		/// Provides handling for the MouseLeftButtonDown event.
		/// </summary>
		/// <param name="e">Event data for the event.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			e.Handled = true;

			Rect rect = WorldToCanvas(World);
			// Presses outside the drawn world are still marked handled above but do not start a
			// pan.
			if (rect.Contains(e.GetPosition(RootCanvas)))
			{
				Rect viewport, world, window;
				viewport = Viewport;
				world = viewport.IsEmpty ? Rect.Empty : World;
				window = world.IsEmpty ? Rect.Empty : Window;
				// Panning starts only when there is a canvas, a world and a window, and only if
				// mouse capture succeeds. Capture keeps move and up events arriving after the
				// pointer leaves the pane.
				if (!window.IsEmpty && CaptureMouse())
				{
					IsPanning = true;
					Anchor = CanvasToWorld(e.GetPosition(RootCanvas));
					// The window is re-centred on the pressed point while keeping its size, so a
					// click jumps the view there rather than dragging from an offset.
					window = new Rect(Anchor.X - 0.5 * window.Width, Anchor.Y - 0.5 * window.Height, window.Width, window.Height);
					OnWindowChanging(new PropertyChangedEventArgs<Rect>(WindowPropertyName, Window, window));
				}
			}
		}

		/// <summary>
		/// Provides handling for the MouseMove event.
		/// </summary>
		/// <param name="e">Event data for the event.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Rect viewport, world, window;
			viewport = Viewport;
			world = viewport.IsEmpty ? Rect.Empty : World;
			window = world.IsEmpty ? Rect.Empty : Window;
			if (IsPanning)
			{
				Point anchor = CanvasToWorld(e.GetPosition(RootCanvas));
				// Same centring as on press. Each move raises WindowChanging, which also sets
				// Window when Immediate is true.
				window = new Rect(anchor.X - 0.5 * window.Width, anchor.Y - 0.5 * window.Height, window.Width, window.Height);
				OnWindowChanging(new PropertyChangedEventArgs<Rect>(WindowPropertyName, Window, window));
			}
		}

		/// <summary>
		/// Called before the <see cref="E:System.Windows.UIElement.MouseLeftButtonUp"/> event occurs.
		/// </summary>
		/// <param name="e">Event data for the event.</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			Rect viewport, world, window;
			viewport = Viewport;
			world = viewport.IsEmpty ? Rect.Empty : World;
			window = world.IsEmpty ? Rect.Empty : Window;
			if (IsPanning)
			{
				ReleaseMouseCapture();
				IsPanning = false;
				Point anchor = CanvasToWorld(e.GetPosition(RootCanvas));
				window = new Rect(anchor.X - 0.5 * window.Width, anchor.Y - 0.5 * window.Height, window.Width, window.Height);
				// Release raises only WindowChanged with the final centred rect. When Immediate is
				// false, Window is left for handlers to apply.
				OnWindowChanged(new PropertyChangedEventArgs<Rect>(WindowPropertyName, Window, window));
				e.Handled = true;
			}
		}

		/// <summary>
		/// Reacts to the occurrence of the <see cref="E:System.Windows.Controls.Control.MouseWheel"/> event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);
			// calculate center
			Point center = RectUtil.GetCenter(Window);
			// calculate zoom factor
			double f = 1.0 - MathUtil.Clamp(e.Delta / 1200.0, -0.5, 0.5);
			// calculate coordinates
			double left = center.X - f * (center.X - Window.Left);
			double bottom = center.Y + f * (Window.Bottom - center.Y);
			double right = center.X + f * (Window.Right - center.X);
			double top = center.Y - f * (center.Y - Window.Top);
			// set new window
			Rect rect = new Rect(left, top, right - left, bottom - top);
			// Wheel zoom reports a finished change through WindowChanged only. It never goes
			// through OnWindowChanging, so Immediate does not apply here and Window itself is not
			// set.
			OnWindowChanged(new PropertyChangedEventArgs<Rect>(WindowPropertyName, Window, rect));
			e.Handled = true;
		}

		#region INotifyPropertyChanged

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called when the property changes the value.
		/// </summary>
		/// <param name="e">
		/// <see cref="PropertyChangedEventArgs"/> that contains the event data.
		/// </param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, e);

			switch (e.PropertyName)
			{
				case WorldPropertyName:
					// A new world changes the aspect ratio used by MeasureOverride, so measure is
					// invalidated and layout updated before redrawing.
					this.InvalidateMeasure();
					this.UpdateLayout();
					Refresh();
					break;
				case WindowPropertyName:
				case PreviewPropertyName:
					Refresh();
					break;
			}
		}

		#endregion // INotifyPropertyChanged

		#endregion // Protected Methods

		#region Private Methods

		#region SetRenderOrigin

		private void SetRenderOrigin()
		{
			if (RootElement == null)
				return;
			Point renderOrigin = new Point(0, 0);
			// The render origin follows the alignment: it sits on the right or bottom edge when
			// aligned there, on the left or top edge when aligned there, and in the centre
			// otherwise, such as for Stretch. Scaling in the size states then grows the pane away
			// from the edge it is aligned to.
			switch (this.HorizontalAlignment)
			{
				case HorizontalAlignment.Right:
					renderOrigin.X = 1;
					break;
				case HorizontalAlignment.Left:
					renderOrigin.X = 0;
					break;
				default:
					renderOrigin.X = 0.5;
					break;
			}
			switch (this.VerticalAlignment)
			{
				case VerticalAlignment.Bottom:
					renderOrigin.Y = 1;
					break;
				case VerticalAlignment.Top:
					renderOrigin.Y = 0;
					break;
				default:
					renderOrigin.Y = 0.5;
					break;
			}
			RootElement.RenderTransformOrigin = renderOrigin;
		}

		#endregion // SetRenderOrigin

		#region CanvasToWorld

		private Point CanvasToWorld(Point point)
		{
			Rect viewport, world;
			viewport = Viewport;
			world = viewport.IsEmpty ? Rect.Empty : World;
			if (!world.IsEmpty)
			{
				// Uniform scale that fits the whole world inside the canvas: when the canvas is
				// relatively wider than the world, height limits the scale, otherwise width does.
				// Example: a 200x100 canvas and a 1000x1000 world give a factor of min(100/1000,
				// 200/1000) = 0.1.
				double factor = (viewport.Width / viewport.Height) > (world.Width / world.Height) ? viewport.Height / world.Height : viewport.Width / world.Width;
				// Horizontal offset that centres the scaled world in the canvas. With the 200x100
				// canvas and a world from 0 to 1000 at factor 0.1, dx = 0.5 * (200 - 100) = 50, so
				// the world spans 50..150.
				double dx = 0.5 * (viewport.Left + viewport.Right - (world.Left + world.Right) * factor);
				double dy = 0.5 * (viewport.Top + viewport.Bottom - (world.Top + world.Bottom) * factor);
				// Inverse of WorldToCanvas: subtract the centring offset, then undo the scale.
				// Canvas x 100 in the example above maps back to world x (100 - 50) / 0.1 = 500.
				return new Point((point.X - dx) / factor, (point.Y - dy) / factor);
			}
			// With no canvas size or no world there is no mapping, so NaN is returned and every
			// coordinate derived from it becomes NaN too.
			return new Point(double.NaN, double.NaN);
		}

		#endregion // CanvasToWorld

		#region WorldToCanvas

		private Rect WorldToCanvas(Rect rect)
		{
			Rect viewport, world;
			viewport = Viewport;
			world = viewport.IsEmpty ? Rect.Empty : World;
			if (!world.IsEmpty && !rect.IsEmpty)
			{
				// Must use the same factor and offsets as CanvasToWorld; otherwise a pointer
				// position would not map back onto the rectangle drawn for it.
				double factor = (viewport.Width / viewport.Height) > (world.Width / world.Height) ? viewport.Height / world.Height : viewport.Width / world.Width;
				double dx = 0.5 * (viewport.Left + viewport.Right - (world.Left + world.Right) * factor);
				double dy = 0.5 * (viewport.Top + viewport.Bottom - (world.Top + world.Bottom) * factor);
				// Only the origin is offset; the width and height are just scaled, so an empty
				// input stays empty and a zero-size rect stays zero-size.
				return new Rect(rect.Left * factor + dx, rect.Top * factor + dy, rect.Width * factor, rect.Height * factor);
			}
			return Rect.Empty;
		}

		#endregion // WorldToCanvas

		#region Refresh

		/// <summary>
		/// Calls without an argument only schedule work. The real redraw runs once per dispatcher
		/// turn through the queued Refresh(true), so several property changes in a row collapse
		/// into a single redraw.
		/// </summary>
		private void Refresh(bool immediate = false)
		{
			// Slider ranges are updated on every call, including the deferred one, before any
			// early return below.
			UpdateSliderRanges();

			if (!immediate)
			{
				// RefreshPending stops more than one deferred refresh from being queued. It is
				// cleared only when the immediate pass starts.
				if (!RefreshPending)
				{
					RefreshPending = true;
					this.Dispatcher.BeginInvoke(new Action<bool>(Refresh), true);
				}
			}
			else
			{
				RefreshPending = false;
				Rect world = WorldToCanvas(World);
				Rect window = WorldToCanvas(Window);
				Rect preview = WorldToCanvas(Preview);
				// Nothing is drawn while hidden, or while the world has no canvas mapping (empty,
				// or NaN from a zero-sized canvas). In that case the shapes keep their last
				// geometry.
				if (Visibility != Visibility.Visible || world.IsEmpty || double.IsNaN(world.X) || double.IsNaN(world.Y))
					return;
				(WorldPath.Data as RectangleGeometry).Rect = world;
				WorldPath.Visibility = world.IsEmpty ? Visibility.Collapsed : Visibility.Visible;
				// The preview image is sized and placed exactly on the scaled world rectangle.
				PreviewImage.Width = world.Width;
				PreviewImage.Height = world.Height;
				Canvas.SetLeft(PreviewImage, world.X);
				Canvas.SetTop(PreviewImage, world.Y);
				(WindowPath.Clip as RectangleGeometry).Rect = world;
				((WindowPath.Data as GeometryGroup).Children[0] as RectangleGeometry).Rect = RectUtil.Inflate(world, new Thickness(2));
				((WindowPath.Data as GeometryGroup).Children[1] as RectangleGeometry).Rect = window;
				WindowPath.Visibility = window.IsEmpty ? Visibility.Collapsed : Visibility.Visible;
				(PreviewPath.Clip as RectangleGeometry).Rect = world;
				((PreviewPath.Data as GeometryGroup).Children[0] as RectangleGeometry).Rect = RectUtil.Inflate(world, new Thickness(2));
				((PreviewPath.Data as GeometryGroup).Children[1] as RectangleGeometry).Rect = preview;
				PreviewPath.Visibility = preview.IsEmpty ? Visibility.Collapsed : Visibility.Visible;
				// The viewer renders its preview only after the geometry has been updated.
				if (this.SurfaceViewer != null)
					this.SurfaceViewer.RenderPreview();
			}
		}

		#endregion // Refresh

		#region SetBindings

		private void SetBindings()
		{
			if (this.SurfaceViewer == null || SliderZoomLevel == null)
				return;
			// Both bindings need the viewer and the slider, so this runs both when the viewer is
			// set and after the template supplies the slider; whichever comes second creates the
			// bindings.
			SliderZoomLevel.SetBinding(Slider.DataContextProperty, new Binding(ZoomLevelName) { Source = this.SurfaceViewer });
			// The binding is two-way, so the zoom buttons, which change Slider.Value, zoom the
			// viewer through it.
			SliderZoomLevel.SetBinding(RangeBase.ValueProperty, new Binding(ZoomLevelName) { Source = this.SurfaceViewer, Mode = BindingMode.TwoWay });
		}

		#endregion // SetBindings

		#region UpdateSliderRanges

		private void UpdateSliderRanges()
		{
			if (Visibility != Visibility.Visible || this.SurfaceViewer == null || SliderZoomLevel == null)
				return;
			Rect viewportRect = this.SurfaceViewer.ViewportRect;
			Rect worldRect = this.SurfaceViewer.WorldRect;
			if (viewportRect.IsEmpty || worldRect.IsEmpty)
				return;
			double value = SliderZoomLevel.Value;
			double min = this.SurfaceViewer.MinimumZoomLevel;
			double max = this.SurfaceViewer.MaximumZoomLevel;
			if (Double.IsNaN(min))
			{
				// Without an explicit minimum, the slider may zoom out to where the whole world
				// fits, but at least down to 0.5. It is also never above the current value, so
				// setting the range does not clamp the bound zoom level.
				min = Math.Min(viewportRect.Width / worldRect.Width, viewportRect.Height / worldRect.Height);
				// Example: a 800-wide viewport on a 4000-wide world gives 0.2, which is kept
				// because it is below 0.5.
				min = Math.Min(min, 0.5);
				min = Math.Min(min, value);
			}
			if (Double.IsNaN(max))
			{
				max = MaxZoom;
				// Without an explicit maximum the limit is MaxZoom (2), raised to the current
				// value when that is already higher, for the same reason as above.
				max = Math.Max(max, value);
			}
			SliderZoomLevel.Minimum = min;
			SliderZoomLevel.Maximum = max;
		}

		#endregion // UpdateSliderRanges

		#region Event Handlers

		private void ButtonScaleToFit_Click(object sender, RoutedEventArgs e)
		{
			if (this.SurfaceViewer != null)
				this.SurfaceViewer.ScaleToFit();
		}

		private void ButtonZoomTo100_Click(object sender, RoutedEventArgs e)
		{
			if (this.SurfaceViewer != null)
				this.SurfaceViewer.ZoomTo100();
		}

		private void ButtonZoomOut_Click(object sender, RoutedEventArgs e)
		{
			if (SliderZoomLevel != null)
				SliderZoomLevel.Value -= SliderZoomLevel.SmallChange;
		}

		private void ButtonZoomIn_Click(object sender, RoutedEventArgs e)
		{
			if (SliderZoomLevel != null)
				SliderZoomLevel.Value += SliderZoomLevel.SmallChange;
		}

		#endregion // Event Handlers

		#endregion // Private Methods
	}
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Infragistics.Controls
{
	/// <summary>
	/// Views a subset of a surface (its <see cref="ContentControl.Content"/>, whose size is the world) at
	/// a zoom level, and keeps an attached <see cref="XamOverviewPlusDetailPane"/> in step: the pane's
	/// World is the surface, its Window is the part shown here, its preview image is rendered from the
	/// surface, and the pane's pan and zoom move this view.
	/// </summary>
	public class SurfaceViewer : ContentControl
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SurfaceViewer"/> class.
		/// </summary>
		public SurfaceViewer()
		{
			ClipToBounds = true;
			ViewTransform = new MatrixTransform();
		}

		#endregion // Constructor

		#region Public Properties

		#region OverviewPlusDetailPane

		/// <summary>
		/// Identifies the <see cref="OverviewPlusDetailPane"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OverviewPlusDetailPaneProperty = DependencyProperty.Register("OverviewPlusDetailPane", typeof(XamOverviewPlusDetailPane), typeof(SurfaceViewer), new PropertyMetadata(null, (DependencyObject sender, DependencyPropertyChangedEventArgs e) => { (sender as SurfaceViewer).OnOverviewPlusDetailPaneChanged(e.OldValue as XamOverviewPlusDetailPane, e.NewValue as XamOverviewPlusDetailPane); }));

		/// <summary>
		/// Gets or sets the pane that gives an overview of this viewer's surface and navigates it.
		/// </summary>
		public XamOverviewPlusDetailPane OverviewPlusDetailPane
		{
			get { return (XamOverviewPlusDetailPane)GetValue(OverviewPlusDetailPaneProperty); }
			set { SetValue(OverviewPlusDetailPaneProperty, value); }
		}

		private void OnOverviewPlusDetailPaneChanged(XamOverviewPlusDetailPane oldValue, XamOverviewPlusDetailPane newValue)
		{
			if (oldValue != null)
			{
				oldValue.WindowChanging -= Pane_WindowChanging;
				oldValue.WindowChanged -= Pane_WindowChanged;
				if (oldValue.SurfaceViewer == this)
					oldValue.SurfaceViewer = null;
			}
			if (newValue != null)
			{
				newValue.SurfaceViewer = this;
				newValue.WindowChanging += Pane_WindowChanging;
				newValue.WindowChanged += Pane_WindowChanged;
			}
			UpdateView();
		}

		#endregion // OverviewPlusDetailPane

		#region ZoomLevel

		/// <summary>
		/// Identifies the <see cref="ZoomLevel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(SurfaceViewer), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (DependencyObject sender, DependencyPropertyChangedEventArgs e) => { (sender as SurfaceViewer).OnZoomLevelChanged((double)e.OldValue, (double)e.NewValue); }, CoerceZoomLevel), IsValidZoomLevel);

		/// <summary>
		/// Gets or sets the zoom level: viewer pixels per world unit (1 shows the surface at its own size).
		/// </summary>
		public double ZoomLevel
		{
			get { return (double)GetValue(ZoomLevelProperty); }
			set { SetValue(ZoomLevelProperty, value); }
		}

		private static bool IsValidZoomLevel(object value)
		{
			double zoom = (double)value;
			return zoom > 0 && !double.IsInfinity(zoom);
		}

		private static object CoerceZoomLevel(DependencyObject sender, object value)
		{
			SurfaceViewer viewer = (SurfaceViewer)sender;
			// A limit that is NaN is not set.
			double min = double.IsNaN(viewer.MinimumZoomLevel) ? double.Epsilon : viewer.MinimumZoomLevel;
			double max = double.IsNaN(viewer.MaximumZoomLevel) ? double.MaxValue : viewer.MaximumZoomLevel;
			return MathUtil.Clamp((double)value, min, max);
		}

		private void OnZoomLevelChanged(double oldValue, double newValue)
		{
			// Zooming keeps the centre of the window where it is.
			Rect viewport = ViewportRect;
			if (!viewport.IsEmpty)
				Origin = new Point(Origin.X + 0.5 * viewport.Width * (1 / oldValue - 1 / newValue), Origin.Y + 0.5 * viewport.Height * (1 / oldValue - 1 / newValue));
			UpdateView();
		}

		#endregion // ZoomLevel

		#region MinimumZoomLevel

		/// <summary>
		/// Identifies the <see cref="MinimumZoomLevel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MinimumZoomLevelProperty = DependencyProperty.Register("MinimumZoomLevel", typeof(double), typeof(SurfaceViewer), new PropertyMetadata(double.NaN, (DependencyObject sender, DependencyPropertyChangedEventArgs e) => { sender.CoerceValue(ZoomLevelProperty); }));

		/// <summary>
		/// Gets or sets the lowest zoom level, or NaN for none.
		/// </summary>
		public double MinimumZoomLevel
		{
			get { return (double)GetValue(MinimumZoomLevelProperty); }
			set { SetValue(MinimumZoomLevelProperty, value); }
		}

		#endregion // MinimumZoomLevel

		#region MaximumZoomLevel

		/// <summary>
		/// Identifies the <see cref="MaximumZoomLevel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaximumZoomLevelProperty = DependencyProperty.Register("MaximumZoomLevel", typeof(double), typeof(SurfaceViewer), new PropertyMetadata(double.NaN, (DependencyObject sender, DependencyPropertyChangedEventArgs e) => { sender.CoerceValue(ZoomLevelProperty); }));

		/// <summary>
		/// Gets or sets the highest zoom level, or NaN for none.
		/// </summary>
		public double MaximumZoomLevel
		{
			get { return (double)GetValue(MaximumZoomLevelProperty); }
			set { SetValue(MaximumZoomLevelProperty, value); }
		}

		#endregion // MaximumZoomLevel

		#region ViewportRect

		/// <summary>
		/// Gets the viewer's own area in pixels, or <see cref="Rect.Empty"/> while it has no size.
		/// </summary>
		public Rect ViewportRect { get { return ActualWidth * ActualHeight > 0 ? new Rect(0, 0, ActualWidth, ActualHeight) : Rect.Empty; } }

		#endregion // ViewportRect

		#region WorldRect

		/// <summary>
		/// Gets the surface's area in world units, or <see cref="Rect.Empty"/> while there is no laid-out surface.
		/// </summary>
		public Rect WorldRect
		{
			get
			{
				UIElement surface = Content as UIElement;
				return surface != null && surface.RenderSize.Width * surface.RenderSize.Height > 0 ? new Rect(surface.RenderSize) : Rect.Empty;
			}
		}

		#endregion // WorldRect

		#endregion // Public Properties

		#region Private Properties

		/// <summary>
		/// The world point shown at the viewer's top-left corner.
		/// </summary>
		private Point Origin { get; set; }

		/// <summary>
		/// Maps the surface (the template root) onto the viewer: scaled by the zoom level, shifted by the origin.
		/// </summary>
		private MatrixTransform ViewTransform { get; set; }

		/// <summary>
		/// The part of the world shown, in world units.
		/// </summary>
		private Rect Window
		{
			get
			{
				Rect viewport = ViewportRect;
				return viewport.IsEmpty ? Rect.Empty : new Rect(Origin.X, Origin.Y, viewport.Width / ZoomLevel, viewport.Height / ZoomLevel);
			}
		}

		#endregion // Private Properties

		#region Public Methods

		/// <summary>
		/// Zooms and scrolls so that the whole surface fits the viewer, centred.
		/// </summary>
		public void ScaleToFit()
		{
			ShowWindow(WorldRect);
		}

		/// <summary>
		/// Shows the surface at its own size, keeping the window's centre.
		/// </summary>
		public void ZoomTo100()
		{
			ZoomLevel = 1;
		}

		/// <summary>
		/// Renders the surface into the attached pane's preview image, at the size the pane gave that image.
		/// </summary>
		public void RenderPreview()
		{
			XamOverviewPlusDetailPane pane = OverviewPlusDetailPane;
			if (pane == null)
				return;
			UIElement surface = Content as UIElement;
			Rect world = WorldRect;
			double width = Math.Ceiling(pane.PreviewImage.Width), height = Math.Ceiling(pane.PreviewImage.Height);
			if (surface == null || world.IsEmpty || !(width >= 1) || !(height >= 1))
			{
				pane.PreviewImage.Source = null;
				return;
			}
			DrawingVisual visual = new DrawingVisual();
			using (DrawingContext context = visual.RenderOpen())
				context.DrawRectangle(new VisualBrush(surface) { Stretch = Stretch.Fill, ViewboxUnits = BrushMappingMode.Absolute, Viewbox = world }, null, new Rect(0, 0, width, height));
			RenderTargetBitmap bitmap = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(visual);
			pane.PreviewImage.Source = bitmap;
		}

		#endregion // Public Methods

		#region Protected Methods

		/// <summary>
		/// Measures the surface without limits (it keeps its own size); the viewer takes the space it is given.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			Size surface = base.MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity));
			return new Size(double.IsInfinity(constraint.Width) ? surface.Width : constraint.Width, double.IsInfinity(constraint.Height) ? surface.Height : constraint.Height);
		}

		/// <summary>
		/// Arranges the surface at its own size and places it through the view transform.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			UIElement root = VisualChildrenCount > 0 ? GetVisualChild(0) as UIElement : null;
			if (root != null)
			{
				root.Arrange(new Rect(root.DesiredSize));
				root.RenderTransform = ViewTransform;
			}
			return arrangeBounds;
		}

		/// <summary>
		/// A resized viewer shows more or less of the world from the same origin.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			UpdateView();
		}

		/// <summary>
		/// Follows the size of a new surface.
		/// </summary>
		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
			if (oldContent is FrameworkElement)
				(oldContent as FrameworkElement).SizeChanged -= Surface_SizeChanged;
			if (newContent is FrameworkElement)
				(newContent as FrameworkElement).SizeChanged += Surface_SizeChanged;
			UpdateView();
		}

		#endregion // Protected Methods

		#region Private Methods

		/// <summary>
		/// Zooms so that the window (in world units) fits the viewer and centres it.
		/// </summary>
		private void ShowWindow(Rect window)
		{
			Rect viewport = ViewportRect;
			// A window without a canvas mapping comes with NaN coordinates from the pane.
			if (viewport.IsEmpty || window.IsEmpty || !(window.Width > 0) || !(window.Height > 0) || double.IsNaN(window.X) || double.IsNaN(window.Y))
				return;
			ZoomLevel = Math.Min(viewport.Width / window.Width, viewport.Height / window.Height);
			Point center = RectUtil.GetCenter(window);
			Origin = new Point(center.X - 0.5 * viewport.Width / ZoomLevel, center.Y - 0.5 * viewport.Height / ZoomLevel);
			UpdateView();
		}

		/// <summary>
		/// Applies the zoom level and origin to the surface and reports world and window to the pane.
		/// </summary>
		private void UpdateView()
		{
			double zoom = ZoomLevel;
			ViewTransform.Matrix = new Matrix(zoom, 0, 0, zoom, -Origin.X * zoom, -Origin.Y * zoom);
			XamOverviewPlusDetailPane pane = OverviewPlusDetailPane;
			if (pane != null)
			{
				pane.World = WorldRect;
				pane.Window = Window;
			}
		}

		#endregion // Private Methods

		#region Event Handlers

		private void Surface_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateView();
		}

		private void Pane_WindowChanging(object sender, PropertyChangedEventArgs<Rect> e)
		{
			XamOverviewPlusDetailPane pane = (XamOverviewPlusDetailPane)sender;
			// With Immediate the view follows the drag; otherwise the pane only shows where the
			// window would go, until the drag ends (or Escape clears it).
			if (pane.Immediate)
				ShowWindow(e.NewValue);
			else
				pane.Preview = e.NewValue;
		}

		private void Pane_WindowChanged(object sender, PropertyChangedEventArgs<Rect> e)
		{
			(sender as XamOverviewPlusDetailPane).Preview = Rect.Empty;
			ShowWindow(e.NewValue);
		}

		#endregion // Event Handlers
	}
}

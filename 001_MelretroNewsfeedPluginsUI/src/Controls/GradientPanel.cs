/*
 * Paints a panel's whole background itself, either as a solid fill or as a top-to-bottom gradient,
 * with an optional one-pixel outline. The constructor's style flags send all drawing through the
 * double buffer. ResizeRedraw matters because the gradient is stretched over the current height.
 * Each property setter invalidates the panel, so a change shows on the next paint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Melretro.Newsfeed.Plugins.UI.Controls
{
    /// <summary>
    /// A panel filled with BackColor (Solid) or a vertical blend from BackColor to BackColor2
    /// (Gradient), outlined in BorderColor.
    /// </summary>
    internal class GradientPanel : Panel
    {
        private Color _backColor2 = Color.White;
        private Color _borderColor = Color.Empty;
        private GradientPanelFillStyle _fillStyle = GradientPanelFillStyle.Solid;

        public GradientPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public Color BackColor2
        {
            get { return _backColor2; }
            set { _backColor2 = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        public GradientPanelFillStyle FillStyle
        {
            get { return _fillStyle; }
            set { _fillStyle = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // A gradient brush cannot be built from a zero-size rectangle, so a collapsed panel
            // paints nothing, not even its border.
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
            {
                return;
            }

            if (_fillStyle == GradientPanelFillStyle.Gradient)
            {
                // In vertical mode BackColor is at the top edge and BackColor2 at the bottom.
                using (var brush = new LinearGradientBrush(ClientRectangle, BackColor, _backColor2, LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
            else
            {
                using (var brush = new SolidBrush(BackColor))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }

            // The default Color.Empty means no outline is drawn.
            if (!_borderColor.IsEmpty)
            {
                using (var pen = new Pen(_borderColor))
                {
                    // DrawRectangle covers its right and bottom edge pixels, so width and height
                    // are reduced by one to stay inside; a 100×50 panel is outlined from (0,0) to
                    // (99,49).
                    e.Graphics.DrawRectangle(pen, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
                }
            }
        }
    }
}

// Stand-in for Infragistics.Win.Appearance: the colours and images a control is drawn with.
// The stand-in controls apply them to the standard WinForms properties when the appearance is set.
using System;
using System.Drawing;

namespace Infragistics.Win
{
    public class Appearance
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public Color BorderColor { get; set; }
        public Color BorderColor2 { get; set; }
        public Alpha BorderAlpha { get; set; }
        public Color ForeColor { get; set; }
        private Image _imageBackground;

        /// <summary>Raised when ImageBackground changes, so that a control drawn with this appearance takes the new image.</summary>
        internal event EventHandler Changed;

        public Image ImageBackground
        {
            get { return _imageBackground; }
            set { _imageBackground = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }
}

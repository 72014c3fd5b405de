// Stand-in for Infragistics.Win.Misc.UltraButton: a standard WinForms Button that takes its colours
// and background image from an Infragistics-style Appearance.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraButton : Button
    {
        private Appearance _appearance;
        private DefaultableBoolean _useFlatMode;

        public Appearance Appearance
        {
            get { return _appearance; }
            set
            {
                if (_appearance != null) _appearance.Changed -= Appearance_Changed;
                _appearance = value;
                if (value == null) return;
                value.Changed += Appearance_Changed;
                // A gradient is drawn as its first colour, or its second when only that one is given.
                if (!value.BackColor.IsEmpty) BackColor = value.BackColor;
                else if (!value.BackColor2.IsEmpty) BackColor = value.BackColor2;
                if (!value.ForeColor.IsEmpty) ForeColor = value.ForeColor;
                if (!value.BorderColor.IsEmpty) FlatAppearance.BorderColor = value.BorderColor;
                if (value.ImageBackground != null)
                {
                    BackgroundImage = value.ImageBackground;
                    BackgroundImageLayout = ImageLayout.Stretch;
                }
            }
        }

        private void Appearance_Changed(object sender, System.EventArgs e)
        {
            BackgroundImage = _appearance.ImageBackground;
            BackgroundImageLayout = ImageLayout.Stretch;
        }

        /// <summary>A filter that may take over drawing phases; one that takes over BeforeDrawFocus hides the focus rectangle.</summary>
        public IUIElementDrawFilter DrawFilter { get; set; }

        public UIElementButtonStyle ButtonStyle { get; set; }
        public bool ShowFocusRect { get; set; } = true;
        public bool ShowOutline { get; set; } = true;
        public bool UseAppStyling { get; set; } = true;
        public DefaultableBoolean UseOsThemes { get; set; }

        public DefaultableBoolean UseFlatMode
        {
            get { return _useFlatMode; }
            set
            {
                _useFlatMode = value;
                FlatStyle = value == DefaultableBoolean.True ? FlatStyle.Flat : FlatStyle.Standard;
            }
        }

        protected override bool ShowFocusCues => ShowFocusRect && base.ShowFocusCues && !FilterDrawsFocus();

        private bool FilterDrawsFocus()
        {
            if (DrawFilter == null) return false;
            var drawParams = new UIElementDrawParams();
            return (DrawFilter.GetPhasesToFilter(ref drawParams) & DrawPhase.BeforeDrawFocus) != 0
                && DrawFilter.DrawElement(DrawPhase.BeforeDrawFocus, ref drawParams);
        }
    }
}

// Part of the Infragistics editor stand-ins: the TextBox both editors are, taking its colours from an
// Appearance and its border from an Infragistics border style.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public abstract class EditorTextBox : TextBox, ISupportInitialize
    {
        private Appearance _appearance;
        private UIElementBorderStyle _borderStyle;

        public Appearance Appearance
        {
            get { return _appearance; }
            set
            {
                _appearance = value;
                if (value == null) return;
                if (!value.BackColor.IsEmpty) BackColor = value.BackColor;
                if (!value.ForeColor.IsEmpty) ForeColor = value.ForeColor;
            }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; base.BorderStyle = value == UIElementBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        public bool UseAppStyling { get; set; } = true;
        public DefaultableBoolean UseFlatMode { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

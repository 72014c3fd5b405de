// Stand-in for Infragistics.Win.UltraWinEditors.UltraTextEditor: a standard TextBox whose Value is its
// text and which raises ValueChanged whenever the text changes.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraTextEditor : TextBox, ISupportInitialize
    {
        private Appearance _appearance;
        private UIElementBorderStyle _borderStyle;

        public event EventHandler ValueChanged;

        public object Value
        {
            get { return Text; }
            set { Text = value == null || value == DBNull.Value ? null : value.ToString(); }
        }

        public Appearance Appearance
        {
            get { return _appearance; }
            set { _appearance = value; EditorStyle.Apply(this, value); }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; base.BorderStyle = EditorStyle.ToBorderStyle(value); }
        }

        public bool UseAppStyling { get; set; } = true;
        public DefaultableBoolean UseFlatMode { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

// Stand-in for Infragistics.Win.UltraWinEditors.UltraTextEditor: a standard TextBox whose Value is its
// text and which raises ValueChanged whenever the text changes.
using System;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraTextEditor : EditorTextBox
    {
        public event EventHandler ValueChanged;

        public object Value
        {
            get { return Text; }
            set { Text = value == null || value == DBNull.Value ? null : value.ToString(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

// Stand-in for Infragistics.Win.UltraWinEditors.UltraNumericEditor and its base: a TextBox holding a
// whole number between MinValue and MaxValue. Value is the number, or DBNull when the box is blank;
// text outside the range leaves Value at the last valid number until the editor is left, when
// BeforeExitEditMode is raised and then ValidationError if the text is still not a valid number
// (a blank box is left as it is: its owner checks for it).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>Raised when the editor is left holding text that is not a valid number; the focus stays in the editor.</summary>
    public class ValidationErrorEventArgs : EventArgs
    {
    }

    public abstract class UltraNumericEditorBase : EditorTextBox
    {
        public delegate void ValidationErrorEventHandler(object sender, ValidationErrorEventArgs e);

        private int? _value;
        private bool _settingText;

        public event EventHandler ValueChanged;
        public event BeforeExitEditModeEventHandler BeforeExitEditMode;
        public event ValidationErrorEventHandler ValidationError;

        public object MinValue { get; set; } = int.MinValue;
        public object MaxValue { get; set; } = int.MaxValue;
        public bool Nullable { get; set; }
        public char PromptChar { get; set; } = '_';
        public ButtonDisplayStyle SpinButtonDisplayStyle { get; set; }
        public int SpinIncrement { get; set; } = 1;
        public bool SpinWrap { get; set; }
        public UltraWinMaskedEdit.MaskMode MaskDisplayMode { get; set; }
        public string MaskInput { get; set; }

        /// <summary>The number shown, boxed as an int, or DBNull when there is none.</summary>
        public object Value
        {
            get { return _value.HasValue ? (object)_value.Value : DBNull.Value; }
            set
            {
                int? number = value == null || value == DBNull.Value ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                _settingText = true;
                try { Text = number.HasValue ? number.Value.ToString(CultureInfo.InvariantCulture) : String.Empty; }
                finally { _settingText = false; }
                Commit(number);
            }
        }

        private int Min => Convert.ToInt32(MinValue, CultureInfo.InvariantCulture);
        private int Max => Convert.ToInt32(MaxValue, CultureInfo.InvariantCulture);

        private void Commit(int? number)
        {
            if (number == _value) return;
            _value = number;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Parses the text: true with null for blank, true with the number when it is in range.</summary>
        private bool TryParseText(out int? number)
        {
            number = null;
            string text = Text.Trim();
            if (text.Length == 0) return true;
            int parsed;
            if (!Int32.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out parsed) || parsed < Min || parsed > Max)
                return false;
            number = parsed;
            return true;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            int? number;
            if (!_settingText && TryParseText(out number))
                Commit(number);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Only digits (and a minus sign where negative numbers are allowed) are typed in.
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && !(e.KeyChar == '-' && Min < 0))
                e.Handled = true;
            base.OnKeyPress(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The arrow keys spin the value by SpinIncrement, wrapping at the range ends when SpinWrap is set.
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                long next = (_value ?? Min) + (e.KeyCode == Keys.Up ? SpinIncrement : -SpinIncrement);
                if (next > Max) next = SpinWrap ? Min : Max;
                if (next < Min) next = SpinWrap ? Max : Min;
                Value = (int)next;
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            var exit = new BeforeExitEditModeEventArgs();
            BeforeExitEditMode?.Invoke(this, exit);
            if (exit.Cancel)
            {
                e.Cancel = true;
                return;
            }

            int? number;
            if (!TryParseText(out number))
            {
                ValidationError?.Invoke(this, new ValidationErrorEventArgs());
                e.Cancel = true;
            }
            base.OnValidating(e);
        }
    }

    public class UltraNumericEditor : UltraNumericEditorBase
    {
    }
}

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
    public class ValidationErrorEventArgs : EventArgs
    {
        public ValidationErrorEventArgs(string invalidText, object lastValidValue)
        {
            InvalidText = invalidText;
            LastValidValue = lastValidValue;
        }

        public string InvalidText { get; }
        public object LastValidValue { get; }
        /// <summary>True (the default) keeps the focus in the editor; false restores the last valid value.</summary>
        public bool RetainFocus { get; set; } = true;
    }

    public abstract class UltraNumericEditorBase : TextBox, ISupportInitialize
    {
        public delegate void ValidationErrorEventHandler(object sender, ValidationErrorEventArgs e);

        private Appearance _appearance;
        private UIElementBorderStyle _borderStyle;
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
        public bool UseAppStyling { get; set; } = true;
        public DefaultableBoolean UseFlatMode { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }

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
            var exit = new BeforeExitEditModeEventArgs(false);
            BeforeExitEditMode?.Invoke(this, exit);
            if (exit.Cancel)
            {
                e.Cancel = true;
                return;
            }

            int? number;
            if (!TryParseText(out number))
            {
                var error = new ValidationErrorEventArgs(Text, Value);
                ValidationError?.Invoke(this, error);
                if (error.RetainFocus)
                    e.Cancel = true;
                else
                    Value = error.LastValidValue;
            }
            base.OnValidating(e);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class UltraNumericEditor : UltraNumericEditorBase
    {
    }
}

// Part of the Infragistics editor stand-ins: applies an Appearance and border style to a TextBox.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    internal static class EditorStyle
    {
        public static void Apply(TextBox box, Appearance appearance)
        {
            if (appearance == null) return;
            if (!appearance.BackColor.IsEmpty) box.BackColor = appearance.BackColor;
            if (!appearance.ForeColor.IsEmpty) box.ForeColor = appearance.ForeColor;
        }

        public static BorderStyle ToBorderStyle(UIElementBorderStyle style) =>
            style == UIElementBorderStyle.None ? BorderStyle.None : BorderStyle.FixedSingle;
    }
}

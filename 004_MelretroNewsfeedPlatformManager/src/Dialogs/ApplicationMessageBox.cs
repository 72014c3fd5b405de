/*
 * Builds its own modal dialog in code instead of using the system message box. The dialog has a
 * word-wrapped message label, an optional read-only box with the full exception text, and either
 * one OK button or a Yes/No pair along the bottom edge. The private constructor sizes the window
 * from the measured height of the message. Every public helper goes through the private Show,
 * which disposes the form once the modal loop ends. ShowInfo, ShowWarning and ShowError without an
 * exception produce the same dialog, and only ShowError with an exception adds the details box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melretro.Newsfeed.PlatformManager.Dialogs
{
    /// <summary>
    /// The Platform Manager's message box: information, warnings, yes/no questions, and errors with
    /// the details of the exception behind them.
    /// </summary>
    public sealed class ApplicationMessageBox : Form
    {
        private const string Caption = "Newsfeed Platform Manager";

        private ApplicationMessageBox(string message, Exception exception, MessageBoxButtons buttons)
        {
            Text = Caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.White;
            Font = new Font("Arial", 9F);
            // The message is measured at the label's 430-pixel width with word breaking, so the
            // label and the window grow with the text; a null message is measured as an empty one.
            int textHeight = TextRenderer.MeasureText(message ?? "", Font, new Size(430, Int32.MaxValue), TextFormatFlags.WordBreak).Height;
            // UseMnemonic is off so that an ampersand in the message is shown as written rather
            // than underlining the next letter.
            Controls.Add(new Label { Name = "_messageLabel", Text = message, UseMnemonic = false, Location = new Point(15, 15), Size = new Size(430, textHeight + 5) });
            // Label height is at least 30 pixels so a one-line message still leaves room; for a
            // 16-pixel text, top = 15 + max(21, 30) + 15 = 60.
            int top = 15 + Math.Max(textHeight + 5, 30) + 15;
            if (exception != null)
            {
                Controls.Add(new TextBox
                {
                    Text = exception.ToString(),
                    Multiline = true,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Both,
                    Location = new Point(15, top),
                    Size = new Size(430, 140)
                });
                // Makes room for the 140-pixel details box plus a 10-pixel gap.
                top += 150;
            }
            // The extra 35 pixels below the content hold the button row.
            ClientSize = new Size(460, top + 35);

            var buttonResults = buttons == MessageBoxButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No } : new[] { DialogResult.OK };
            // The buttons are right-aligned, each taking 85 pixels (75 wide plus a 10-pixel gap);
            // for Yes/No the first starts at 460 - 15 - 170 = 275.
            int left = ClientSize.Width - 15 - buttonResults.Length * 85;
            foreach (var result in buttonResults)
            {
                var button = new Button { Text = result.ToString(), DialogResult = result, Location = new Point(left, ClientSize.Height - 35), Size = new Size(75, 23) };
                Controls.Add(button);
                // The first button (OK or Yes) answers Enter.
                if (result == buttonResults[0]) AcceptButton = button;
                // This is reassigned on every pass, so the last button (No, or the lone OK)
                // answers Escape.
                CancelButton = button;
                left += 85;
            }
            // Focus starts on the Enter button.
            ActiveControl = (Control)AcceptButton;
        }

        private static DialogResult Show(IWin32Window owner, string message, Exception exception, MessageBoxButtons buttons)
        {
            // Returns the DialogResult of the button that closed the dialog; without an owner the
            // dialog is shown unowned.
            using (var box = new ApplicationMessageBox(message, exception, buttons))
                return owner == null ? box.ShowDialog() : box.ShowDialog(owner);
        }

        public static void ShowInfo(IWin32Window owner, string message)
        {
            Show(owner, message, null, MessageBoxButtons.OK);
        }

        public static void ShowWarning(IWin32Window owner, string message)
        {
            Show(owner, message, null, MessageBoxButtons.OK);
        }

        public static DialogResult ShowQuestion(IWin32Window owner, string message)
        {
            return Show(owner, message, null, MessageBoxButtons.YesNo);
        }

        public static void ShowError(IWin32Window owner, string message)
        {
            Show(owner, message, null, MessageBoxButtons.OK);
        }

        public static void ShowError(IWin32Window owner, string message, Exception exception)
        {
            Show(owner, message, exception, MessageBoxButtons.OK);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melretro.Newsfeed.Plugins.UI.Dialogs
{
    /// <summary>
    /// The views' modal message box: a message with an OK button; an error also shows the
    /// exception's message beneath it.
    /// </summary>
    internal class ApplicationMessageBox : Form
    {
        private const string _const_Caption = "Melretro Newsfeed";

        private readonly Label _messageLabel;

        private ApplicationMessageBox(string message, Exception error)
        {
            Text = _const_Caption;
            Font = new Font("Arial", 9F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 150);

            _messageLabel = new Label
            {
                Name = "_messageLabel",
                Text = error == null ? message : message + Environment.NewLine + Environment.NewLine + error.Message,
                Location = new Point(12, 12),
                Size = new Size(396, 90),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom
            };
            var okButton = new Button
            {
                Name = "_okButton",
                Text = "OK",
                DialogResult = DialogResult.OK,
                Location = new Point(333, 115),
                Size = new Size(75, 23),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            Controls.Add(_messageLabel);
            Controls.Add(okButton);
            AcceptButton = CancelButton = okButton;
        }

        /// <summary>The text the box shows.</summary>
        public string Message
        {
            get { return _messageLabel.Text; }
        }

        public static void ShowInfo(IWin32Window owner, string message)
        {
            Show(owner, message, null);
        }

        public static void ShowError(IWin32Window owner, string message, Exception error)
        {
            Show(owner, message, error);
        }

        private static void Show(IWin32Window owner, string message, Exception error)
        {
            using (var box = new ApplicationMessageBox(message, error))
            {
                box.ShowDialog(owner);
            }
        }
    }
}

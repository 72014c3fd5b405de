using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Plugins.UI.Dialogs
{
    /// <summary>
    /// Lets the user turn notifications from each application on or off. The applications left
    /// unchecked are the ignored ones.
    /// </summary>
    internal class ApplicationNotificationsDialog : Form
    {
        private readonly CheckedListBox _applicationsListBox;
        private readonly List<IDirectoryObject> _applications;

        private ApplicationNotificationsDialog(List<IDirectoryObject> applications, ICollection<int> ignoredAssets)
        {
            _applications = applications;

            Text = "Application Notifications";
            Font = new Font("Arial", 9F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 300);

            var label = new Label { Text = "Enable or disable all notifications from the selected application.", Location = new Point(12, 9), Size = new Size(336, 32) };
            _applicationsListBox = new CheckedListBox { Location = new Point(12, 44), Size = new Size(336, 206), CheckOnClick = true };
            foreach (var application in applications)
            {
                _applicationsListBox.Items.Add(string.IsNullOrEmpty(application.Alias) ? application.Name : application.Alias, !ignoredAssets.Contains(application.Id));
            }
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 265), Size = new Size(75, 23) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 265), Size = new Size(75, 23) };
            Controls.AddRange(new Control[] { label, _applicationsListBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Shows the applications with the ignored ones unchecked. When the user confirms a different
        /// choice, ignoredAssets gets a new list (the caller's list is not changed) and true is
        /// returned; otherwise it is left as it was and false is returned.
        /// </summary>
        public static bool GetApplicationNotificationsInto(IWin32Window owner, ref List<int> ignoredAssets)
        {
            var current = ignoredAssets ?? new List<int>();
            using (var dialog = new ApplicationNotificationsDialog(PulseModel.Default.GetApplications(), current))
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return false;
                }

                var ignored = new List<int>();
                for (int i = 0; i < dialog._applications.Count; i++)
                {
                    if (!dialog._applicationsListBox.GetItemChecked(i))
                    {
                        ignored.Add(dialog._applications[i].Id);
                    }
                }
                // Ignored ids of applications no longer listed are kept.
                ignored.AddRange(current.Where(id => !dialog._applications.Any(a => a.Id == id)));

                if (ignored.Count == current.Count && ignored.All(current.Contains))
                {
                    return false;
                }

                ignoredAssets = ignored;
                return true;
            }
        }
    }
}

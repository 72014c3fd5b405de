/*
 * Builds a fixed-width panel that shows one user's account details as a two-column table. A bold
 * heading spans both columns in row 0. After it comes one caption and value row per field of the
 * user the directory returns for the id, or a single placeholder e-mail row when the lookup gives
 * null. AddRow appends each row by advancing RowCount. The control's height follows the table's
 * bottom edge at construction and on every later resize of the table.
 */
using System.Drawing;
using System.Windows.Forms;
using Melretro.Newsfeed.Plugins.Objects.Directory;

namespace Melretro.Newsfeed.Plugins.UI.Controls
{
    /// <summary>
    /// Settings panel for one user's account: the e-mail address the account signs in with and the
    /// profile the Newsfeed shows for it.
    /// </summary>
    internal class AccountSettings : UserControl
    {
        private readonly TableLayoutPanel _mainTableLayoutPanel;

        public AccountSettings(int userId)
        {
            BackColor = Color.Transparent;
            Font = new Font("Arial", 9F);
            Name = "AccountSettings";

            _mainTableLayoutPanel = new TableLayoutPanel
            {
                Name = "_mainTableLayoutPanel",
                AutoSize = true,
                ColumnCount = 2,
                Location = new Point(59, 41),
                Width = 510
            };
            // Captions get a fixed 150 px column and values take the rest of the 510 px width,
            // i.e. 360 px before margins.
            _mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            _mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // The table grows with its auto-sized rows, so the control's height is reset to the
            // table's bottom edge (the 41 px top offset plus the table's height) each time it
            // resizes.
            _mainTableLayoutPanel.Resize += (sender, e) => Height = _mainTableLayoutPanel.Bottom;

            var heading = new Label
            {
                Text = "Account",
                Font = new Font("Arial", 12F, FontStyle.Bold),
                ForeColor = Color.FromArgb(50, 50, 50),
                AutoSize = true,
                Margin = new Padding(3, 0, 3, 12)
            };
            _mainTableLayoutPanel.Controls.Add(heading, 0, 0);
            _mainTableLayoutPanel.SetColumnSpan(heading, 2);
            // Counting the heading row makes AddRow's first call land in row 1, below the heading.
            _mainTableLayoutPanel.RowCount = 1;

            var user = PulseModel.Default.Directory.GetUser(userId);
            if (user == null)
            {
                AddRow("_emailLabel", "Email:", "No email address found");
            }
            else
            {
                // In this panel the user's Name is what appears as the e-mail address.
                AddRow("_emailLabel", "Email:", user.Name);
                AddRow("_displayNameLabel", "Name:", user.DisplayName);
                AddRow("_profileNameLabel", "Profile name:", user.ProfileName);
                AddRow("_jobTitleLabel", "Title:", user.Title);
                AddRow("_workPhoneLabel", "Work phone:", user.WorkPhone);
                AddRow("_mobilePhoneLabel", "Mobile phone:", user.MobilePhone);
            }

            Controls.Add(_mainTableLayoutPanel);
            Size = new Size(629, _mainTableLayoutPanel.Bottom);
        }

        private void AddRow(string name, string caption, string value)
        {
            // Post-increment returns the current count as the new row's index and grows the count,
            // so the first call gets row 1 and leaves RowCount at 2.
            int row = _mainTableLayoutPanel.RowCount++;
            _mainTableLayoutPanel.Controls.Add(new Label { Text = caption, AutoSize = true, ForeColor = Color.FromArgb(50, 50, 50), Margin = new Padding(30, 6, 3, 6) }, 0, row);
            // Only the value label is named, so the field's value can be found by name.
            _mainTableLayoutPanel.Controls.Add(new Label { Name = name, Text = value, AutoSize = true, Margin = new Padding(3, 6, 3, 6) }, 1, row);
        }
    }
}

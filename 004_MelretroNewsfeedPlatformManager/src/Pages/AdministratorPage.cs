/*
 * Builds a settings page with name, e-mail and phone boxes and a Save button inside a panel that
 * starts disabled. The page loads data only from the repository status event. On each change,
 * Initialize clears and locks the fields and, only when the status is Good, reads the contact
 * through ApplicationController.Default and unlocks the panel. A failed read shows the error and
 * leaves the panel locked. Save sends the trimmed field values back through the controller and
 * reports either outcome in an ApplicationMessageBox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.PlatformManager.Dialogs;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.PlatformManager.Pages
{
    /// <summary>
    /// Settings page for the administrator contact information that users are shown when they need
    /// help: read from the repository once it is good, and saved there.
    /// </summary>
    public class AdministratorPage : UserControl
    {
        /// <summary>
        /// Stays disabled until Initialize has read the information without error, so Save cannot
        /// be pressed before then.
        /// </summary>
        private readonly Panel _contentPanel = new Panel { Name = "_contentPanel", Location = new Point(15, 70), Size = new Size(520, 160), Enabled = false };
        private readonly TextBox _nameTextBox = new TextBox { Name = "_nameTextBox" };
        private readonly TextBox _emailTextBox = new TextBox { Name = "_emailTextBox" };
        private readonly TextBox _phoneTextBox = new TextBox { Name = "_phoneTextBox" };

        public AdministratorPage()
        {
            BackColor = Color.White;
            var title = PageControls.Title("Administrator Contact");
            var fields = new TableLayoutPanel { ColumnCount = 2, RowCount = 3, Location = new Point(0, 0), Size = new Size(500, 0), AutoSize = true };
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            PageControls.AddRow(fields, "Name", _nameTextBox);
            PageControls.AddRow(fields, "E-mail address", _emailTextBox);
            PageControls.AddRow(fields, "Phone", _phoneTextBox);
            var save = new Button { Name = "_saveButton", Text = "Save", AutoSize = true, Location = new Point(153, 110) };
            save.Click += (s, e) => SaveChanges();
            _contentPanel.Controls.AddRange(new Control[] { fields, save });
            Controls.AddRange(new Control[] { title, _contentPanel });

            // Initialize runs only from this handler; until the model raises the event, the fields
            // stay empty and the panel stays disabled.
            ApplicationModel.Default.PulseRepositoryStatusChanged += (s, e) => Initialize();
        }

        private void Initialize()
        {
            // The information lives in the repository, so there is nothing to read until it is good.
            _contentPanel.Enabled = false;
            // Clears the values left from an earlier read, so they do not stay visible after the
            // repository stops being Good.
            _nameTextBox.Text = _emailTextBox.Text = _phoneTextBox.Text = null;
            if (ApplicationModel.Default.PulseRepositoryStatus != ComponentStatus.Good)
                return;
            try
            {
                AdminInfo info = ApplicationController.Default.GetPulseAdminInfo();
                // A null result leaves the boxes empty but still unlocks the panel, so a first
                // contact can be entered.
                if (info != null)
                {
                    _nameTextBox.Text = info.Name;
                    _emailTextBox.Text = info.Email;
                    _phoneTextBox.Text = info.Phone;
                }
                // This line is skipped when the read throws, so after an error the panel stays
                // locked.
                _contentPanel.Enabled = true;
            }
            catch (Exception ex)
            {
                // If the page is not yet on a form, ParentForm is null and the dialog opens
                // without an owner.
                ApplicationMessageBox.ShowError(ParentForm, "The administrator contact information could not be read.", ex);
            }
        }

        private void SaveChanges()
        {
            try
            {
                // TextBox.Text is never null, so Trim is always possible; " Ann " is sent as
                // "Ann".
                ApplicationController.Default.SetPulseAdminInfo(new AdminInfo { Name = _nameTextBox.Text.Trim(), Email = _emailTextBox.Text.Trim(), Phone = _phoneTextBox.Text.Trim() });
                // Reached only when the save call returns without throwing.
                ApplicationMessageBox.ShowInfo(ParentForm, "The administrator contact information has been saved.");
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, "An error occurred while saving the administrator contact information.", ex);
            }
        }
    }
}

/*
 * Reads the repository's retention period from the controller each time the repository status
 * changes. The editor and Save button are enabled only after a successful read while the status is
 * Good. SaveChanges rejects an empty editor and otherwise writes a new GroomingInfo that carries
 * only the retention days. Errors from the read or the save are shown in a message box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.PlatformManager.Dialogs;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.PlatformManager.Pages
{
    /// <summary>
    /// Settings page for repository grooming: how many days stories and their comments are kept.
    /// </summary>
    public class GroomingPage : UserControl
    {
        /// <summary>
        /// Disabled until Initialize has read the settings, so Save cannot write before a read has
        /// succeeded.
        /// </summary>
        private readonly Panel _contentPanel = new Panel { Name = "_contentPanel", Location = new Point(15, 70), Size = new Size(520, 90), Enabled = false };
        /// <summary>
        /// MinValue 1 keeps the retention at one day or more. Nullable allows an empty editor,
        /// which SaveChanges rejects.
        /// </summary>
        private readonly UltraNumericEditor _retentionEditor = new UltraNumericEditor { Name = "_retentionEditor", MinValue = 1, Nullable = true, Location = new Point(220, 3), Size = new Size(60, 20) };

        public GroomingPage()
        {
            BackColor = Color.White;
            var title = PageControls.Title("Repository Grooming");
            var label = new Label { Text = "Keep stories and comments for", AutoSize = true, Location = new Point(3, 6) };
            var days = new Label { Text = "days", AutoSize = true, Location = new Point(285, 6) };
            var save = new Button { Name = "_saveButton", Text = "Save", AutoSize = true, Location = new Point(220, 40) };
            save.Click += (s, e) => SaveChanges();
            _contentPanel.Controls.AddRange(new Control[] { label, _retentionEditor, days, save });
            Controls.AddRange(new Control[] { title, _contentPanel });

            ApplicationModel.Default.PulseRepositoryStatusChanged += (s, e) => Initialize();
        }

        private void Initialize()
        {
            _contentPanel.Enabled = false;
            // Cleared before the read, so a non-Good status or a failed read does not leave the
            // previous value showing.
            _retentionEditor.Value = null;
            if (ApplicationModel.Default.PulseRepositoryStatus != ComponentStatus.Good)
                return;
            try
            {
                GroomingInfo info = ApplicationController.Default.GetPulseGroomingInfo();
                // A null result leaves the editor empty but still enables the panel, so a value
                // can be entered and saved.
                if (info != null)
                    _retentionEditor.Value = info.RetentionDays;
                _contentPanel.Enabled = true;
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, "The grooming settings could not be read.", ex);
            }
        }

        private void SaveChanges()
        {
            // The empty editor is tested against DBNull.Value; focus then moves to the editor so
            // the number can be typed.
            if (_retentionEditor.Value == DBNull.Value)
            {
                ApplicationMessageBox.ShowInfo(ParentForm, "Please specify how many days the Newsfeed Repository keeps stories and comments.");
                _retentionEditor.Focus();
                return;
            }
            try
            {
                // Only RetentionDays is set on the new GroomingInfo; its other members keep their
                // defaults.
                ApplicationController.Default.SetPulseGroomingInfo(new GroomingInfo { RetentionDays = (int)_retentionEditor.Value });
                ApplicationMessageBox.ShowInfo(ParentForm, "The grooming settings have been saved.");
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, "An error occurred while saving the grooming settings.", ex);
            }
        }
    }
}

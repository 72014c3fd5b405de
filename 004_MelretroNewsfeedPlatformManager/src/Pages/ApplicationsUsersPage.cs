/*
 * Shows the repository's applications and users in two lists inside a panel that stays disabled
 * until the repository reports Good and both lists have been read. LoadLists clears both lists and
 * reads them again from the controller. It tags each row with its id and passes the two counts to
 * the model. Every button goes through Change, which calls the matching controller action with the
 * id of each selected row and then calls LoadLists. Lists are reloaded when the repository status
 * changes, when the page becomes visible and after every change attempt.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.PlatformManager.Dialogs;

namespace Melretro.Newsfeed.PlatformManager.Pages
{
    /// <summary>
    /// The applications and users registered with the repository: enable, disable or delete the
    /// selected ones. The lists are read again whenever the page is shown and after each change.
    /// </summary>
    public class ApplicationsUsersPage : UserControl
    {
        /// <summary>
        /// NewList makes "Enabled" columns 80 px wide and every other column 230 px. For example,
        /// the users list gets 230 + 230 + 80 = 540 px of columns inside its 560 px width.
        /// </summary>
        private readonly ListView _applicationsList = NewList("_applicationsList", new Point(15, 30), "Application", "Enabled");
        private readonly ListView _usersList = NewList("_usersList", new Point(15, 245), "Name", "E-mail address", "Enabled");
        /// <summary>
        /// Starts disabled, so no button can act before LoadLists has filled both lists.
        /// </summary>
        private readonly Panel _contentPanel = new Panel { Name = "_contentPanel", Location = new Point(0, 55), Size = new Size(600, 460), Enabled = false };

        public ApplicationsUsersPage()
        {
            BackColor = Color.White;
            Controls.Add(PageControls.Title("Applications and Users"));
            _contentPanel.Controls.Add(new Label { Text = "Applications", AutoSize = true, Location = new Point(15, 10) });
            _contentPanel.Controls.Add(_applicationsList);
            // The prefix gives the buttons the names "_applicationEnableButton",
            // "_applicationDisableButton" and "_applicationDeleteButton". Row 195 sits just below
            // the list, which runs from y 30 to 30 + 160 = 190.
            AddButtons("_application", 195, _applicationsList, "application", ApplicationController.Default.EnablePulseApplication, ApplicationController.Default.DisablePulseApplication, ApplicationController.Default.DeletePulseApplication);
            _contentPanel.Controls.Add(new Label { Text = "Users", AutoSize = true, Location = new Point(15, 225) });
            _contentPanel.Controls.Add(_usersList);
            // The users list runs from y 245 to 405, so its buttons go at 410.
            AddButtons("_user", 410, _usersList, "user", ApplicationController.Default.EnablePulseUser, ApplicationController.Default.DisablePulseUser, ApplicationController.Default.DeletePulseUser);
            Controls.Add(_contentPanel);

            ApplicationModel.Default.PulseRepositoryStatusChanged += (s, e) => LoadLists();
            // VisibleChanged fires when the page is hidden as well as when it is shown, so the
            // lists are read only when it becomes visible.
            VisibleChanged += (s, e) => { if (Visible) LoadLists(); };
        }

        private static ListView NewList(string name, Point location, params string[] columns)
        {
            var list = new ListView { Name = name, View = View.Details, FullRowSelect = true, HideSelection = false, Location = location, Size = new Size(560, 160) };
            foreach (string column in columns)
                list.Columns.Add(column, column == "Enabled" ? 80 : 230);
            return list;
        }

        private void AddButtons(string prefix, int top, ListView list, string kind, Action<int> enable, Action<int> disable, Action<int> delete)
        {
            var buttons = new FlowLayoutPanel { Location = new Point(15, top), Size = new Size(560, 32) };
            // Enable and Disable pass no question, so they run without confirmation; only Delete
            // asks first.
            buttons.Controls.Add(PageControls.NewButton(prefix + "EnableButton", "Enable", () => Change(list, kind, enable, null)));
            buttons.Controls.Add(PageControls.NewButton(prefix + "DisableButton", "Disable", () => Change(list, kind, disable, null)));
            buttons.Controls.Add(PageControls.NewButton(prefix + "DeleteButton", "Delete", () => Change(list, kind, delete, String.Format("Delete the selected {0}s from the Newsfeed Repository?", kind))));
            _contentPanel.Controls.Add(buttons);
        }

        private void LoadLists()
        {
            // The lists are cleared and the panel disabled before the status check. A skipped or
            // failed read then leaves empty, disabled lists instead of stale rows.
            _applicationsList.Items.Clear();
            _usersList.Items.Clear();
            _contentPanel.Enabled = false;
            if (ApplicationModel.Default.PulseRepositoryStatus != ComponentStatus.Good)
                return;
            try
            {
                // Both reads finish before either list is filled, so if reading the users fails,
                // both lists stay empty.
                var applications = ApplicationController.Default.GetPulseApplications();
                var users = ApplicationController.Default.GetPulseUsers();
                // Tag holds the id that Change later unboxes as an int for the controller call.
                _applicationsList.Items.AddRange(applications.Select(a => new ListViewItem(new[] { a.Name, a.Enabled ? "Yes" : "No" }) { Tag = a.Id }).ToArray());
                _usersList.Items.AddRange(users.Select(u => new ListViewItem(new[] { u.Name, u.Email, u.Enabled ? "Yes" : "No" }) { Tag = u.Id }).ToArray());
                // The model's counts are updated only after both reads succeed.
                ApplicationModel.Default.SetPulseApplicationCount(applications.Count);
                ApplicationModel.Default.SetPulseUserCount(users.Count);
                _contentPanel.Enabled = true;
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, "The applications and users could not be read.", ex);
            }
        }

        private void Change(ListView list, string kind, Action<int> change, string question)
        {
            if (list.SelectedItems.Count == 0)
            {
                ApplicationMessageBox.ShowInfo(ParentForm, String.Format("Please select at least one {0}.", kind));
                return;
            }
            // Any answer other than Yes cancels the change.
            if (question != null && DialogResult.Yes != ApplicationMessageBox.ShowQuestion(ParentForm, question))
                return;
            try
            {
                // If one call throws, the items before it stay changed and the rest are skipped.
                foreach (ListViewItem item in list.SelectedItems)
                    change((int)item.Tag);
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, String.Format("An error occurred while changing the selected {0}s.", kind), ex);
            }
            // Runs after success and failure alike, so the lists show what the repository now
            // holds.
            LoadLists();
        }
    }
}

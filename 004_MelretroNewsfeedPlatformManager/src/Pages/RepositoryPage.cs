/*
 * Edits the repository connection. The fields are filled from the model's PulseRepository whenever
 * it changes, and BuildConnection reads them back into a PulseConnectionString. Each action first
 * checks the fields: the server always, and the database as well for Test and Save. It then calls
 * the controller and shows any exception in a message box. Save tests the connection first, so
 * settings that cannot connect are not stored. The status label shows the model's status message
 * each time the status changes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Melretro.Newsfeed.Core.Database;
using Melretro.Newsfeed.PlatformManager.Dialogs;

namespace Melretro.Newsfeed.PlatformManager.Pages
{
    /// <summary>
    /// Settings page for the Newsfeed Repository connection: test it, list the server's databases,
    /// save it (which registers this platform with the repository), or remove the registration.
    /// </summary>
    public class RepositoryPage : UserControl
    {
        private readonly TextBox _serverTextBox = new TextBox { Name = "_serverTextBox" };
        private readonly ComboBox _databaseComboBox = new ComboBox { Name = "_databaseComboBox" };
        private readonly CheckBox _integratedSecurity = new CheckBox { Name = "_integratedSecurity", Text = "Windows authentication", AutoSize = true };
        private readonly TextBox _userTextBox = new TextBox { Name = "_userTextBox" };
        private readonly TextBox _passwordTextBox = new TextBox { Name = "_passwordTextBox", UseSystemPasswordChar = true };
        /// <summary>The repository status, with the result of the registration check.</summary>
        private readonly Label _statusLabel = new Label { Name = "_statusLabel", Size = new Size(600, 45), Location = new Point(15, 290) };

        public RepositoryPage()
        {
            BackColor = Color.White;
            var title = PageControls.Title("Newsfeed Repository");
            // The first column holds captions at a fixed 150 px and the second takes the rest.
            // AddRow adds a caption and then a field, so each call fills one row, in the order of
            // the calls below.
            var fields = new TableLayoutPanel { ColumnCount = 2, RowCount = 5, Location = new Point(15, 70), Size = new Size(500, 0), AutoSize = true };
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            PageControls.AddRow(fields, "Server", _serverTextBox);
            PageControls.AddRow(fields, "Database", _databaseComboBox);
            // The empty caption puts the check box in the field column, lined up with the text
            // boxes.
            PageControls.AddRow(fields, "", _integratedSecurity);
            PageControls.AddRow(fields, "User", _userTextBox);
            PageControls.AddRow(fields, "Password", _passwordTextBox);
            // Checking Windows authentication disables the user and password boxes;
            // BuildConnection then sends null for both.
            _integratedSecurity.CheckedChanged += (s, e) => _userTextBox.Enabled = _passwordTextBox.Enabled = !_integratedSecurity.Checked;

            var buttons = new FlowLayoutPanel { Location = new Point(15, 240), Size = new Size(600, 35) };
            buttons.Controls.Add(PageControls.NewButton("_listButton", "List Databases", ListDatabases));
            buttons.Controls.Add(PageControls.NewButton("_testButton", "Test", TestConnection));
            buttons.Controls.Add(PageControls.NewButton("_saveButton", "Save", SaveChanges));
            buttons.Controls.Add(PageControls.NewButton("_removeButton", "Remove Registration", RemoveRegistration));
            Controls.AddRange(new Control[] { title, fields, buttons, _statusLabel });

            // Every change to the model's repository overwrites the fields, including edits not
            // yet saved.
            ApplicationModel.Default.PulseRepositoryChanged += (s, e) => ShowConnection(ApplicationModel.Default.PulseRepository);
            ApplicationModel.Default.PulseRepositoryStatusChanged += (s, e) => _statusLabel.Text = ApplicationModel.Default.PulseRepositoryStatusMessage;
        }

        private void ShowConnection(PulseConnectionString connection)
        {
            // A null connection empties each text field and unchecks Windows authentication.
            _serverTextBox.Text = connection == null ? null : connection.DataSource;
            _databaseComboBox.Text = connection == null ? null : connection.InitialCatalog;
            _integratedSecurity.Checked = connection != null && connection.IntegratedSecurity;
            _userTextBox.Text = connection == null ? null : connection.UserId;
            _passwordTextBox.Text = connection == null ? null : connection.Password;
        }

        private PulseConnectionString BuildConnection()
        {
            // Server and database are trimmed; the user name and password are kept exactly as
            // typed.
            return new PulseConnectionString
            {
                DataSource = _serverTextBox.Text.Trim(),
                InitialCatalog = _databaseComboBox.Text.Trim(),
                IntegratedSecurity = _integratedSecurity.Checked,
                UserId = _integratedSecurity.Checked ? null : _userTextBox.Text,
                Password = _integratedSecurity.Checked ? null : _passwordTextBox.Text
            };
        }

        /// <summary>
        /// The checks use trimmed text, so a value of only spaces counts as missing. Listing passes
        /// false because the database is what is being looked up.
        /// </summary>
        private bool ValidateFields(bool needDatabase)
        {
            if (_serverTextBox.Text.Trim().Length == 0)
            {
                ApplicationMessageBox.ShowInfo(ParentForm, "Please specify the server that hosts the Newsfeed Repository.");
                return false;
            }
            if (needDatabase && _databaseComboBox.Text.Trim().Length == 0)
            {
                ApplicationMessageBox.ShowInfo(ParentForm, "Please specify the Newsfeed Repository database.");
                return false;
            }
            return true;
        }

        private void ListDatabases()
        {
            if (!ValidateFields(false)) return;
            try
            {
                var databases = ApplicationController.Default.GetExistingDatabases(BuildConnection());
                _databaseComboBox.Items.Clear();
                // The result pairs each database name with a flag; only names whose flag is true
                // are listed.
                _databaseComboBox.Items.AddRange(databases.Where(d => d.Value).Select(d => (object)d.Key).ToArray());
                if (_databaseComboBox.Items.Count == 0)
                    ApplicationMessageBox.ShowInfo(ParentForm, "No Newsfeed Repository was found on this server.");
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, "The databases of this server could not be listed.", ex);
            }
        }

        private void TestConnection()
        {
            if (!ValidateFields(true)) return;
            try
            {
                // The version returned by the test is shown in the success message.
                string version = ApplicationController.Default.TestPulseRepositoryConnection(BuildConnection());
                ApplicationMessageBox.ShowInfo(ParentForm, String.Format("The Newsfeed Repository connection test was successful (version {0}).", version));
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, "The Newsfeed Repository connection test failed.", ex);
            }
        }

        private void SaveChanges()
        {
            if (!ValidateFields(true)) return;
            try
            {
                var connection = BuildConnection();
                // The test's result is ignored; an exception from it skips
                // SetPulseRepositoryConnection and goes to the error message.
                ApplicationController.Default.TestPulseRepositoryConnection(connection);
                ApplicationController.Default.SetPulseRepositoryConnection(connection);
                ApplicationMessageBox.ShowInfo(ParentForm, "The Newsfeed Repository configuration has been saved.");
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, "An error occurred while saving the Newsfeed Repository configuration.", ex);
            }
        }

        private void RemoveRegistration()
        {
            if (DialogResult.Yes != ApplicationMessageBox.ShowQuestion(ParentForm, "Remove this Newsfeed Platform's registration from the configured repository?")) return;
            try
            {
                // The status is refreshed only if the removal succeeds; an exception skips it.
                ApplicationController.Default.RemovePulseServiceRegistration();
                ApplicationController.Default.UpdateComponentStatus();
            }
            catch (Exception ex)
            {
                ApplicationMessageBox.ShowError(ParentForm, "An error occurred while removing the Newsfeed Platform registration.", ex);
            }
        }
    }
}

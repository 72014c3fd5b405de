/*
 * Drives four Platform Manager pages through the shared fixture the way a user would: each test
 * configures a good repository, shows a page by name, fills its controls, presses its buttons and
 * answers the message boxes they raise. Button presses go through Click, and the test then answers
 * the resulting box with Answer and checks the text it returns. State that arrives later is
 * awaited with WaitFor. Each result is confirmed twice, on screen and through
 * ApplicationController. ReloadPages makes a page pick up values a test has just seeded through
 * the controller.
 */
using System;
using System.Linq;
using System.Security.Authentication;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.Newsfeed.Shared.Interface;
using Melretro.Newsfeed.Shared.Security;
using Xunit;

namespace Melretro.Newsfeed.PlatformManager.Tests
{
    /// <summary>The repository, administrator, grooming and applications-and-users pages (M4–M7).</summary>
    public partial class PlatformManagerTests
    {
        /// <summary>Takes the repository away and back, so the pages read the platform's values again.</summary>
        private void ReloadPages()
        {
            // Clearing the connection sends the repository status to Warning. The wait that
            // follows makes sure that change has landed before ConfigureRepository sets it back to
            // Good, so the pages see two distinct changes.
            _pm.Ui(() => Controller.SetPulseRepositoryConnection(null));
            _pm.WaitFor(() => Model.PulseRepositoryStatus == ComponentStatus.Warning, "a repository needing configuration");
            ConfigureRepository();
        }

        /// <summary>
        /// Covers the page's full round trip: test, list, save, then removal. The save switches the
        /// catalog to NewsfeedM4, so later checks can tell the saved value from the one
        /// ConfigureRepository set.
        /// </summary>
        [Fact]
        public void M4_RepositoryPage_TestsListsSaves_AndRemovesTheRegistration()
        {
            ConfigureRepository();
            var page = ShowPage("RepositoryPage");
            // The fields' table ends where its last box does.
            var password = _pm.Find<TextBox>(page, "_passwordTextBox");
            // The box's bottom edge plus its bottom margin must equal the parent's height, leaving
            // no slack below the last row.
            Assert.Equal(_pm.Ui(() => password.Parent.Height), _pm.Ui(() => password.Bottom + password.Margin.Bottom));
            var database = _pm.Find<ComboBox>(page, "_databaseComboBox");
            // Both fields are set in one UI call. NewsfeedM4 is the name the list and save steps
            // below look for.
            _pm.Ui(() => { _pm.Find<TextBox>(page, "_serverTextBox").Text = "127.0.0.1"; database.Text = "NewsfeedM4"; });
            Click(page, "_testButton");
            // The test button's success box is answered with OK, and its message is compared in
            // full, version included.
            Assert.Equal("The Newsfeed Repository connection test was successful (version 1.0.0).", _pm.Answer(DialogResult.OK));
            Click(page, "_listButton");
            // Items are sorted before comparing, so the check does not depend on the order in
            // which the list fills. Both the new catalog and the existing one must appear.
            Assert.Equal(new[] { "NewsfeedM4", "NewsfeedRepository" }, _pm.Ui(() => database.Items.Cast<string>().OrderBy(d => d).ToArray()));

            Click(page, "_saveButton");
            Assert.Equal("The Newsfeed Repository configuration has been saved.", _pm.Answer(DialogResult.OK));
            // The status label is polled because it changes after the save's registration check,
            // not when the confirmation box closes.
            _pm.WaitFor(() => _pm.Find<Label>(page, "_statusLabel").Text == "The Newsfeed Repository status is good.", "the registration check");
            Assert.Equal("NewsfeedM4", Controller.GetPulseRepositoryConnection().InitialCatalog);

            Click(page, "_removeButton");
            // Yes confirms the removal prompt; its wording is not checked here.
            _pm.Answer(DialogResult.Yes);
            _pm.WaitFor(() => _pm.Find<Label>(page, "_statusLabel").Text.StartsWith("The Newsfeed Platform has not been registered"), "the removed registration");
            Assert.False(Controller.IsPulseServiceRegistered());
        }

        [Fact]
        public void M5_AdministratorPage_ReadsAndSavesTheContact()
        {
            ConfigureRepository();
            // A complete contact is seeded through the controller before the page is shown, so the
            // page can only show it after a reload.
            _pm.Ui(() => Controller.SetPulseAdminInfo(new AdminInfo { Name = "Ann", Email = "ann@example.com", Phone = "555" }, false));
            var page = ShowPage("AdministratorPage");
            // The fields' table ends where its last box does.
            var phone = _pm.Find<TextBox>(page, "_phoneTextBox");
            Assert.Equal(_pm.Ui(() => phone.Parent.Height), _pm.Ui(() => phone.Bottom + phone.Margin.Bottom));
            // After the reload the wait requires both that the content panel is enabled again and
            // that the stored email is displayed.
            ReloadPages();
            _pm.WaitFor(() => _pm.Find<Panel>(page, "_contentPanel").Enabled && _pm.Find<TextBox>(page, "_emailTextBox").Text == "ann@example.com", "the stored contact");

            // The phone is emptied on purpose. The save must store an empty phone, and the now
            // incomplete contact must turn the admin status to Warning.
            _pm.Ui(() => { _pm.Find<TextBox>(page, "_nameTextBox").Text = "Dana"; phone.Text = ""; });
            Click(page, "_saveButton");
            Assert.Equal("The administrator contact information has been saved.", _pm.Answer(DialogResult.OK));
            var saved = Controller.GetPulseAdminInfo();
            Assert.Equal(new[] { "Dana", "ann@example.com", "" }, new[] { saved.Name, saved.Email, saved.Phone });
            _pm.WaitFor(() => Model.PulseAdminInfoStatus == ComponentStatus.Warning, "the incomplete contact's warning");
        }

        [Fact]
        public void M6_GroomingPage_ReadsAndSavesTheRetention_AndRefusesABlankOne()
        {
            ConfigureRepository();
            // A 30-day retention is seeded so the reloaded editor can be checked against it.
            _pm.Ui(() => Controller.SetPulseGroomingInfo(new GroomingInfo { RetentionDays = 30 }));
            var page = ShowPage("GroomingPage");
            var editor = _pm.Find<UltraNumericEditor>(page, "_retentionEditor");
            ReloadPages();
            // 30.Equals(editor.Value) compares against the boxed value, so a null or differently
            // typed Value just fails this poll instead of throwing.
            _pm.WaitFor(() => _pm.Find<Panel>(page, "_contentPanel").Enabled && 30.Equals(editor.Value), "the stored retention");

            _pm.Ui(() => editor.Value = 45);
            Click(page, "_saveButton");
            Assert.Equal("The grooming settings have been saved.", _pm.Answer(DialogResult.OK));
            Assert.Equal(45, Controller.GetPulseGroomingInfo().RetentionDays);

            // Blank text is the refused case. The save must answer with a prompt and leave the
            // stored 45 untouched, as the last assertion checks.
            _pm.Ui(() => editor.Text = "");
            Click(page, "_saveButton");
            Assert.Equal("Please specify how many days the Newsfeed Repository keeps stories and comments.", _pm.Answer(DialogResult.OK));
            Assert.Equal(45, Controller.GetPulseGroomingInfo().RetentionDays);
        }

        [Fact]
        public void M7_ApplicationsAndUsersPage_EnablesDisablesAndDeletes_ForTheWebAppsUsersToo()
        {
            ConfigureRepository();
            // A user signs up through the platform's client side, as SQLdm Mobile does.
            var web = (IPulseRemotingService)Activator.GetObject(typeof(IPulseRemotingService), "tcp://127.0.0.1:" + PlatformFixture.Port + "/" + typeof(IPulseRemotingService).FullName);
            // A factory rather than one value: each use fetches the service's current public key
            // and encrypts the password afresh.
            Func<byte[]> password = () => ClientEncryption.EncryptString(web.GetServicePublicKey(), "secret");
            // The signed-up user is extra to the existing data, so after its deletion the counts
            // label must read Users: 3 again.
            web.SignUpUser(new User { Name = "dee@example.com", ShortName = "dee" }, null, password());

            var page = ShowPage("ApplicationsUsersPage");
            var applications = _pm.Find<ListView>(page, "_applicationsList");
            var users = _pm.Find<ListView>(page, "_usersList");
            // Returns the text of the last column in the row whose first text equals name, or null
            // when no row matches. SingleOrDefault throws if two rows share the name.
            Func<ListView, string, string> enabled = (list, name) => _pm.Ui(() =>
                list.Items.Cast<ListViewItem>().Where(i => i.Text == name).Select(i => i.SubItems[i.SubItems.Count - 1].Text).SingleOrDefault());
            // Selects exactly the named row and clears every other selection, then presses the
            // button, so the action applies to that row alone.
            Action<ListView, string, string> change = (list, name, button) =>
            {
                _pm.Ui(() => { foreach (ListViewItem item in list.Items) item.Selected = item.Text == name; });
                Click(page, button);
            };
            // Both lists are polled because they fill after the page is shown.
            _pm.WaitFor(() => enabled(users, "dee") == "Yes" && enabled(applications, "SQLdm") == "Yes", "the lists");

            change(users, "dee", "_userDisableButton");
            _pm.WaitFor(() => enabled(users, "dee") == "No", "the disabled user");
            // Disabling must take effect at the service too: authentication is refused, not merely
            // shown as No.
            Assert.Throws<AuthenticationException>(() => web.AuthenticateUser("dee@example.com", password()));
            change(users, "dee", "_userEnableButton");
            _pm.WaitFor(() => enabled(users, "dee") == "Yes", "the enabled user");
            Assert.NotNull(web.AuthenticateUser("dee@example.com", password()));

            change(applications, "SQLdm", "_applicationDisableButton");
            _pm.WaitFor(() => enabled(applications, "SQLdm") == "No", "the disabled application");
            change(applications, "SQLdm", "_applicationEnableButton");
            _pm.WaitFor(() => enabled(applications, "SQLdm") == "Yes", "the enabled application");

            change(users, "dee", "_userDeleteButton");
            Assert.Equal("Delete the selected users from the Newsfeed Repository?", _pm.Answer(DialogResult.Yes));
            // The counts label sits on the main form, not on the page. Its text, spacing included,
            // must match exactly.
            _pm.WaitFor(() => enabled(users, "dee") == null && _pm.Find<Label>(_pm.Form, "_countsLabel").Text == "Applications: 2     Users: 3", "the deleted user");
            Assert.Null(web.GetUser<User>("dee@example.com"));
        }
    }
}

/*
 * Shows and edits one user's notification preferences as a grid of checkboxes, loading and saving
 * them off the UI thread. The constructor fills in the labels and calls initialize, which disables
 * the grid and the Save button, starts a background load of the user's NotificationConfig, and
 * runs an SMTP check alongside it. When the load finishes, updateSettings copies the config onto
 * the checkboxes and keeps it as the baseline. On every checkbox change, setSaveButton compares
 * the boxes with that baseline and enables Save only when something differs. Saving builds a fresh
 * NotificationConfig from the boxes, writes it on another worker, reports the outcome, and then
 * calls initialize again so the grid shows the stored state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Melretro.Newsfeed.Plugins.Objects.Directory;
using Melretro.Newsfeed.Shared.DataModel;
using TracerX;
using Melretro.Newsfeed.Plugins.Helpers;
using Melretro.Newsfeed.Plugins.UI.Dialogs;
using Infragistics.Win.Misc;
using Melretro.Newsfeed.Shared.Controls;
using System.ComponentModel;

namespace Melretro.Newsfeed.Plugins.UI.Controls
{
	internal class NotificationSettings : UserControl
	{
		/// <summary>
		/// Identifies whose settings are loaded and saved; it is passed both to the load and save
		/// calls and stored in the saved config's UserId.
		/// </summary>
		int _userId = 0;
		PulseUser _user;
		/// <summary>
		/// The config from the last load, and the baseline setSaveButton compares against; it is
		/// null until the first load completes.
		/// </summary>
		NotificationConfig _notificationConfig = null;
		/// <summary>
		/// The ignored-asset ids that the next save will send; it starts as the loaded config's own
		/// list instance and is replaced by the dialog's result.
		/// </summary>
		List<int> _ignoredApplications;
		/// <summary>
		/// Set while updateSettings writes checkboxes programmatically, so that CheckedChanged does
		/// not treat those writes as user edits.
		/// </summary>
		bool _updating = false;

		static Logger Log = Logger.GetLogger("AccountSettings");

        #region Constructors and members

        public NotificationSettings(int userId)
		{
			InitializeComponent();

			_userId = userId;
			// A null user is allowed and only changes the text shown in _emailLabel.
			_user = PulseModel.Default.Directory.GetUser(_userId);
			if (_user != null)
			{
				// The label next to "Email:" shows the user's Name property.
				_emailLabel.Text = _user.Name;
			}
			else
			{
				_emailLabel.Text = "No email address found";
			}

			// Each row label gets its text from the NotificationActivity enum description,
			// replacing the text set in InitializeComponent.
			_acceptInviteLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.AcceptInvite);
			_followYouLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.FollowUser);
			_followOwnedAssetLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.FollowOwnedAsset);
			_postWallLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.PostWall);
            _commentWallLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.CommentWall);
			_ownedAssetPostWallLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.OwnedAssetPost);
            _ownedAssetCommentWallLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.OwnedAssetComment);
			_commentOnYourPostLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.CommentOnMyPost);
			_commentAfterLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.CommentAfter);
			_commentOnLikedStoryLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.CommentOnLikedStory);
			_commentOnBookmarkStoryLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.CommentOnBookmarkStory);
			_likesLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.Likes);
			_mentionsLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.Mentions);
			_mentionsOwnedAssetLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.MentionsOwnedAsset);
			_commentsAfterMentionsLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.CommentAfterMentions);
			_ownedAppUpdateLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.OwnedAppUpdate);
			_bookmarkedStoryAppUpdateLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.BookmarkedStoryAppUpdate);
            _followingUserUpdatesLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.FollowingUserUpdates);
            _followingAssetUpdatesLabel.Text = ApplicationHelper.GetEnumDescription(NotificationActivity.FollowingAssetUpdates);
			_pulseProductNewsLabel.Text = "Newsfeed product news";

			// The labels must be set before initialize, because initialize disables the grid until
			// the load completes.
			initialize();
		}

		/// <summary>
		/// Re-runs only the SMTP check; it does not reload the notification settings.
		/// </summary>
		public void RefreshView()
		{
            checkSmtp();
		}

        #endregion

		#region Async load and save methods

        /// <summary>
        /// Runs at construction and again after each save; the grid and Save button stay disabled
        /// until the load result arrives.
        /// </summary>
        private void initialize()
        {
            _changeSettingsButton.Enabled = false;

            // A new worker is created on every call, replacing the designer's instance; this way a
            // run still in progress is never restarted, which BackgroundWorker would refuse.
            _initializeWorker = new BackgroundWorker();
            _initializeWorker.WorkerSupportsCancellation = true;
            _initializeWorker.DoWork += _initializeWorker_DoWork;
            _initializeWorker.RunWorkerCompleted += _initializeWorker_RunWorkerCompleted;
            _mainTableLayoutPanel.Enabled = false;
            _initializeWorker.RunWorkerAsync();

            // The SMTP check runs concurrently with the settings load, and neither waits for the
            // other.
            checkSmtp();
        }

        private void checkSmtp()
        {
            // A fresh worker per check lets RefreshView call this again while an earlier check is
            // still running.
            _checkSmtpWorker = new BackgroundWorker();
            _checkSmtpWorker.WorkerSupportsCancellation = true;
            _checkSmtpWorker.DoWork += _checkSmtpWorker_DoWork;
            _checkSmtpWorker.RunWorkerCompleted += _checkSmtpWorker_RunWorkerCompleted;
            _checkSmtpWorker.RunWorkerAsync();
        }

		/// <summary>
		/// Runs on a thread-pool thread, so it touches no controls; the config travels to the UI
		/// thread through e.Result.
		/// </summary>
		void _initializeWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// Get user notification settings
				e.Result = PulseModel.Default.GetUserNotificationSettings(_userId);
			}
			finally
			{
				// Setting Cancel from CancellationPending in finally marks the run as cancelled
				// whenever cancellation was requested, even if the load itself succeeded.
				e.Cancel = ((BackgroundWorker)sender).CancellationPending;
			}
		}

		/// <summary>
		/// Runs back on the UI thread. Cancelled is tested before Result is read, because reading
		/// Result on a cancelled or failed run throws.
		/// </summary>
		void _initializeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				return;
			}
			else if (e.Error == null)
			{
				// A result that is not a NotificationConfig becomes null here, and updateSettings
				// then clears the boxes and leaves the grid disabled.
				updateSettings(e.Result as NotificationConfig);
			}
			else
			{
				Log.Error("An error occurred while initializing the account settings info.", e.Error);
				// The grid also stays disabled, since initialize disabled it and only
				// updateSettings re-enables it.
				_changeSettingsButton.Enabled = false;
			}
		}

	    void _checkSmtpWorker_DoWork(object sender, DoWorkEventArgs e)
	    {
	        try
	        {
                e.Result = PulseModel.Default.IsSmtpConfigured();
	        }
	        finally
	        {
	            e.Cancel = ((BackgroundWorker)sender).CancellationPending;
	        }
	    }

        void _checkSmtpWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }
            else if (e.Error == null)
            {
                _mainTableLayoutPanel.SuspendLayout();

                // A null or non-bool result counts as "not configured", so the warning is shown.
                if (e.Result is bool && (bool)e.Result)
                {
                    emailSeperatorLabel.Text = string.Empty;
                    emailSeperatorLabel.BackColor = Color.Gainsboro;
                    emailSeperatorLabel.Margin = new Padding(3, 12, 3, 0);
                    emailSeperatorLabel.Height = 1;
                    // RowStyles[3] is the absolute-height row that holds emailSeperatorLabel. Here
                    // it goes back to 24 px with a 1 px separator line; if rows are reordered in
                    // the designer, this index must follow.
                    _mainTableLayoutPanel.RowStyles[3].Height = 24;
                }
                else
                {
                    emailSeperatorLabel.Text = "Notification emails cannot be sent yet because the Newsfeed has not been configured to use your Mail Server. Use the Platform Manager to set up Newsfeed Notification Provider, or contact your Newsfeed administrator.";
                    emailSeperatorLabel.BackColor = Color.Transparent;
                    emailSeperatorLabel.Margin = new Padding(30, 0, 24, 0);
                    emailSeperatorLabel.Height = 56;
                    // The row height is set to the label's 56 px. Growing from 24 to 56 makes the
                    // grid 32 px taller, and the Resize handler then stretches the control to
                    // match.
                    _mainTableLayoutPanel.RowStyles[3].Height = emailSeperatorLabel.Height;
                }

                _mainTableLayoutPanel.ResumeLayout();
            }
        }

        #endregion

        #region Notification setting updating

		void updateSettings(NotificationConfig notificationConfig)
		{
			// Suspending layout batches the changes to about twenty checkboxes into a single
			// layout pass at ResumeLayout.
			_mainTableLayoutPanel.SuspendLayout();

			this._notificationConfig = notificationConfig;
			// This must be set before any Checked assignment: each one fires CheckedChanged, and
			// setSaveButton would otherwise run against half-updated boxes. With a null config it
			// would also dereference the null baseline.
			_updating = true;

			if (notificationConfig != null)
			{
				_mainTableLayoutPanel.Enabled = true;
				_emailCheckBox.Checked = notificationConfig.Enabled;
				_acceptInviteCheckBox.Checked = notificationConfig.AcceptInvite;
				_followYouCheckBox.Checked = notificationConfig.FollowUser;
				_followOwnedAssetCheckBox.Checked = notificationConfig.FollowOwnedAsset;
                _postWallCheckBox.Checked = notificationConfig.PostWall;
                _commentWallCheckBox.Checked = notificationConfig.CommentWall;
                _ownedAssetPostWallCheckBox.Checked = notificationConfig.OwnedAssetPost;
                _ownedAssetCommentWallCheckBox.Checked = notificationConfig.OwnedAssetComment;
				_commentOnYourPostCheckBox.Checked = notificationConfig.CommentOnYourPost;
				_commentAfterCheckBox.Checked = notificationConfig.CommentAfter;
				_commentOnLikedStoryCheckBox.Checked = notificationConfig.CommentOnLikedStory;
				_commentOnBookmarkStoryCheckBox.Checked = notificationConfig.CommentOnBookmarkStory;
				_likesCheckBox.Checked = notificationConfig.Likes;
				_mentionsCheckBox.Checked = notificationConfig.Mentions;
				_mentionsOwnedAssetCheckBox.Checked = notificationConfig.MentionsOwnedAsset;
				_commentsAfterMentionsCheckBox.Checked = notificationConfig.CommentsAfterMentions;
				_ownedAppUpdateCheckBox.Checked = notificationConfig.OwnedAppUpdate;
				_bookmarkedStoryAppUpdateCheckBox.Checked = notificationConfig.BookmarkedStoryAppUpdate;
                _followingUserUpdatesCheckBox.Checked = notificationConfig.FollowingUserUpdates;
                _followingAssetUpdatesCheckBox.Checked = notificationConfig.FollowingAssetUpdates;
				_pulseProductNewsCheckBox.Checked = notificationConfig.PulseProductNews;
				_appSettingsPanel.Visible = false;
				// This keeps the config's own list instance, so setSaveButton's reference
				// comparison sees no change until the dialog supplies a different list.
				_ignoredApplications = notificationConfig.IgnoredAssets;
			}
			else
			{
				_mainTableLayoutPanel.Enabled = false;
				_emailCheckBox.Checked = false;
				// With no config, every box is cleared and the ignored list is emptied; the grid
				// stays disabled, so the user cannot edit this placeholder state.
				_acceptInviteCheckBox.Checked = _followYouCheckBox.Checked = _followOwnedAssetCheckBox.Checked = _postWallCheckBox.Checked = _commentWallCheckBox.Checked = _ownedAssetPostWallCheckBox.Checked = _ownedAssetCommentWallCheckBox.Checked = _commentOnYourPostCheckBox.Checked = _commentAfterCheckBox.Checked = _commentOnLikedStoryCheckBox.Checked = _commentOnBookmarkStoryCheckBox.Checked = _likesCheckBox.Checked = _mentionsCheckBox.Checked = _mentionsOwnedAssetCheckBox.Checked = _commentsAfterMentionsCheckBox.Checked = _ownedAppUpdateCheckBox.Checked = _bookmarkedStoryAppUpdateCheckBox.Checked = _followingUserUpdatesCheckBox.Checked = _followingAssetUpdatesCheckBox.Checked = _pulseProductNewsCheckBox.Checked = false;
				_appSettingsPanel.Visible = false;
				_ignoredApplications = new List<int>();
			}

			_updating = false;
			_mainTableLayoutPanel.ResumeLayout();
		}

		/// <summary>
		/// Enables Save only when at least one box differs from the loaded baseline. For example,
		/// if Likes loaded as true and the user unchecks it, Save becomes enabled; checking it
		/// again disables Save. It reads _notificationConfig, so it is only reached after a load,
		/// when the grid is enabled.
		/// </summary>
		void setSaveButton()
		{
			// The last term compares list references, not contents: it is true when
			// _ignoredApplications is no longer the instance taken from the loaded config.
			_changeSettingsButton.Enabled = _emailCheckBox.Checked != _notificationConfig.Enabled ||
				_acceptInviteCheckBox.Checked != _notificationConfig.AcceptInvite || _followYouCheckBox.Checked != _notificationConfig.FollowUser ||
				_followOwnedAssetCheckBox.Checked != _notificationConfig.FollowOwnedAsset || _postWallCheckBox.Checked != _notificationConfig.PostWall || _commentWallCheckBox.Checked != _notificationConfig.CommentWall ||
                _ownedAssetPostWallCheckBox.Checked != _notificationConfig.OwnedAssetPost || _ownedAssetCommentWallCheckBox.Checked != _notificationConfig.OwnedAssetComment ||
                _commentOnYourPostCheckBox.Checked != _notificationConfig.CommentOnYourPost ||
				_commentAfterCheckBox.Checked != _notificationConfig.CommentAfter || _commentOnLikedStoryCheckBox.Checked != _notificationConfig.CommentOnLikedStory || _commentOnBookmarkStoryCheckBox.Checked != _notificationConfig.CommentOnBookmarkStory ||
				_likesCheckBox.Checked != _notificationConfig.Likes || _mentionsCheckBox.Checked != _notificationConfig.Mentions ||
				_mentionsOwnedAssetCheckBox.Checked != _notificationConfig.MentionsOwnedAsset || _commentsAfterMentionsCheckBox.Checked != _notificationConfig.CommentsAfterMentions ||
				_ownedAppUpdateCheckBox.Checked != _notificationConfig.OwnedAppUpdate || _bookmarkedStoryAppUpdateCheckBox.Checked != _notificationConfig.BookmarkedStoryAppUpdate ||
                _followingUserUpdatesCheckBox.Checked != _notificationConfig.FollowingUserUpdates || _followingAssetUpdatesCheckBox.Checked != _notificationConfig.FollowingAssetUpdates ||
				_pulseProductNewsCheckBox.Checked != _notificationConfig.PulseProductNews ||
				_ignoredApplications != _notificationConfig.IgnoredAssets;
		}

		#endregion

		#region Save Worker Event Handlers
		
		void saveChanges()
		{
			// A new object is built from the checkbox values, so the baseline in
			// _notificationConfig is left untouched until the reload replaces it.
			var notificationConfig = new NotificationConfig();
			notificationConfig.UserId = _userId;
			notificationConfig.Enabled = _emailCheckBox.Checked;
			notificationConfig.AcceptInvite = _acceptInviteCheckBox.Checked;
			notificationConfig.FollowUser = _followYouCheckBox.Checked;
			notificationConfig.FollowOwnedAsset = _followOwnedAssetCheckBox.Checked;
            notificationConfig.PostWall = _postWallCheckBox.Checked;
            notificationConfig.CommentWall = _commentWallCheckBox.Checked;
            notificationConfig.OwnedAssetPost = _ownedAssetPostWallCheckBox.Checked;
            notificationConfig.OwnedAssetComment = _ownedAssetCommentWallCheckBox.Checked;
			notificationConfig.CommentOnYourPost = _commentOnYourPostCheckBox.Checked;
			notificationConfig.CommentAfter = _commentAfterCheckBox.Checked;
			notificationConfig.CommentOnLikedStory = _commentOnLikedStoryCheckBox.Checked;
			notificationConfig.CommentOnBookmarkStory = _commentOnBookmarkStoryCheckBox.Checked;
			notificationConfig.Likes = _likesCheckBox.Checked;
			notificationConfig.Mentions = _mentionsCheckBox.Checked;
			notificationConfig.MentionsOwnedAsset = _mentionsOwnedAssetCheckBox.Checked;
			notificationConfig.CommentsAfterMentions = _commentsAfterMentionsCheckBox.Checked;
			notificationConfig.OwnedAppUpdate = _ownedAppUpdateCheckBox.Checked;
			notificationConfig.BookmarkedStoryAppUpdate = _bookmarkedStoryAppUpdateCheckBox.Checked;
            notificationConfig.FollowingUserUpdates = _followingUserUpdatesCheckBox.Checked;
            notificationConfig.FollowingAssetUpdates = _followingAssetUpdatesCheckBox.Checked;
			notificationConfig.PulseProductNews = _pulseProductNewsCheckBox.Checked;
			// The current ignored ids are appended to the new config's IgnoredAssets list, not
			// assigned to it.
			notificationConfig.IgnoredAssets.AddRange(_ignoredApplications);

			_saveWorker = new BackgroundWorker();
			_saveWorker.WorkerSupportsCancellation = true;
			_saveWorker.DoWork += _saveWorker_DoWork;
			_saveWorker.RunWorkerCompleted += _saveWorker_RunWorkerCompleted;
			// The config is passed as the worker argument, so DoWork reads it from e.Argument
			// instead of touching controls.
			_saveWorker.RunWorkerAsync(notificationConfig);
		}

		void _saveWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// The cast yields null if the argument is not a NotificationConfig; the null is
				// passed on as is.
				PulseModel.Default.UpdateUserNotificationSettings(_userId, e.Argument as NotificationConfig);
			}
			finally
			{
				e.Cancel = ((BackgroundWorker)sender).CancellationPending;
			}
		}

		/// <summary>
		/// Success and failure each show a message box over the parent form; a cancelled run
		/// returns with no message and no reload.
		/// </summary>
		void _saveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				return;
			}
			else if (e.Error == null)
			{
				ApplicationMessageBox.ShowInfo(this.ParentForm, "Your notification settings have been updated.");
			}
			else
			{
				ApplicationMessageBox.ShowError(this.ParentForm, "An error occurred while updating the notification settings.", e.Error);
			}

			// Reloading from the server resets the baseline to what was actually stored and
			// disables Save until that load returns.
			initialize();
		}

		#endregion

		/// <summary>
		/// The dialog works on a local copy of the reference. Only an accepted dialog replaces
		/// _ignoredApplications, and Save is re-evaluated either way.
		/// </summary>
		void _showAppSettingsLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			var ignoredAssets = _ignoredApplications;
			if (ApplicationNotificationsDialog.GetApplicationNotificationsInto(this.ParentForm, ref ignoredAssets))
			{
				_ignoredApplications = ignoredAssets;
			}
			setSaveButton();
		}

		void _changeSettingsButton_Click(object sender, EventArgs e)
		{
			saveChanges();
		}

		void _mainTableLayoutPanel_Resize(object sender, EventArgs e)
		{
			// The control's height tracks the auto-sized grid's bottom edge. With the designer
			// values, that is top 41 + height 863 = 904.
			this.Height = _mainTableLayoutPanel.Bottom;
		}

		/// <summary>
		/// This is the single handler for every checkbox; it is ignored while updateSettings is
		/// loading values.
		/// </summary>
		void CheckedChanged(object sender, EventArgs e)
		{
			if (!_updating)
			{
				setSaveButton();
			}
		}

        #region Dispose methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;
		private BackgroundWorker _initializeWorker;
		private TableLayoutPanel _mainTableLayoutPanel;
		private Label label4;
		private Label label1;
		private Label label3;
		private Label label2;
		private Label _emailLabel;
		private Label _acceptInviteLabel;
		private CheckBox _acceptInviteCheckBox;
		private Label _followYouLabel;
		private CheckBox _followYouCheckBox;
		private Label _followOwnedAssetLabel;
		private Label _postWallLabel;
		private Label _ownedAssetPostWallLabel;
		private Label _commentOnYourPostLabel;
		private CheckBox _followOwnedAssetCheckBox;
		private CheckBox _postWallCheckBox;
		private CheckBox _ownedAssetPostWallCheckBox;
		private CheckBox _commentOnYourPostCheckBox;
		private Label _commentAfterLabel;
		private Label _commentOnLikedStoryLabel;
		private Label _commentOnBookmarkStoryLabel;
		private Label _likesLabel;
		private Label _mentionsLabel;
		private Label _mentionsOwnedAssetLabel;
		private Label _commentsAfterMentionsLabel;
		private CheckBox _commentAfterCheckBox;
		private CheckBox _commentOnLikedStoryCheckBox;
		private CheckBox _commentOnBookmarkStoryCheckBox;
		private CheckBox _likesCheckBox;
		private CheckBox _mentionsCheckBox;
		private CheckBox _mentionsOwnedAssetCheckBox;
		private CheckBox _commentsAfterMentionsCheckBox;
		private Label label18;
		private Label _ownedAppUpdateLabel;
		private Label _bookmarkedStoryAppUpdateLabel;
		private Label label23;
		private Label _followingUserUpdatesLabel;
		private Label _followingAssetUpdatesLabel;
		private Label _pulseProductNewsLabel;
		private CheckBox _ownedAppUpdateCheckBox;
		private CheckBox _bookmarkedStoryAppUpdateCheckBox;
		private CheckBox _followingUserUpdatesCheckBox;
		private CheckBox _followingAssetUpdatesCheckBox;
		private CheckBox _pulseProductNewsCheckBox;
		private LinkLabel _showAppSettingsLinkLabel;
		private Panel _appSettingsPanel;
		private TableLayoutPanel _appSettingsTableLayoutPanel;
		private Panel panel1;
		private Label label19;
		private Label label21;
		private CheckBox _emailCheckBox;
		private Panel panel3;
		private Label label27;
		private BackgroundWorker _saveWorker;
		private Panel panel4;
		private Label label30;
		private Label label29;
		private Label label28;
		private Label emailSeperatorLabel;
		private Label label32;
		private Label label31;
		private Panel panel2;
		private UltraButton _changeSettingsButton;
		private CheckBox _commentWallCheckBox;
		private Label _commentWallLabel;
		private CheckBox _ownedAssetCommentWallCheckBox;
		private Label _ownedAssetCommentWallLabel;
		private BackgroundWorker _checkSmtpWorker;

		/// <summary>
		/// Builds a two-column grid, with text in a 100% column and checkboxes in a 60 px column,
		/// across 33 rows. Most rows are fixed at 24 px; rows 2 and 25 size to their content. Every
		/// checkbox is wired to CheckedChanged. The product-news row and the per-application link
		/// start hidden.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			this._initializeWorker = new BackgroundWorker();
			this._mainTableLayoutPanel = new TableLayoutPanel();
			this._ownedAssetCommentWallCheckBox = new CheckBox();
			this._ownedAssetCommentWallLabel = new Label();
			this._commentWallCheckBox = new CheckBox();
			this._commentWallLabel = new Label();
			this.label28 = new Label();
			this.emailSeperatorLabel = new Label();
			this.label32 = new Label();
			this.label31 = new Label();
			this.label4 = new Label();
			this.label3 = new Label();
			this.label2 = new Label();
			this._acceptInviteLabel = new Label();
			this._acceptInviteCheckBox = new CheckBox();
			this._followYouLabel = new Label();
			this._followYouCheckBox = new CheckBox();
			this._followOwnedAssetLabel = new Label();
			this._postWallLabel = new Label();
			this._ownedAssetPostWallLabel = new Label();
			this._commentOnYourPostLabel = new Label();
			this._followOwnedAssetCheckBox = new CheckBox();
			this._postWallCheckBox = new CheckBox();
			this._ownedAssetPostWallCheckBox = new CheckBox();
			this._commentOnYourPostCheckBox = new CheckBox();
			this._commentAfterLabel = new Label();
			this._commentOnLikedStoryLabel = new Label();
			this._commentOnBookmarkStoryLabel = new Label();
			this._likesLabel = new Label();
			this._mentionsLabel = new Label();
			this._mentionsOwnedAssetLabel = new Label();
			this._commentsAfterMentionsLabel = new Label();
			this._commentAfterCheckBox = new CheckBox();
			this._commentOnLikedStoryCheckBox = new CheckBox();
			this._commentOnBookmarkStoryCheckBox = new CheckBox();
			this._likesCheckBox = new CheckBox();
			this._mentionsCheckBox = new CheckBox();
			this._mentionsOwnedAssetCheckBox = new CheckBox();
			this._commentsAfterMentionsCheckBox = new CheckBox();
			this.label18 = new Label();
			this._followingUserUpdatesCheckBox = new CheckBox();
			this._followingAssetUpdatesCheckBox = new CheckBox();
			this._pulseProductNewsCheckBox = new CheckBox();
			this._ownedAppUpdateLabel = new Label();
			this._ownedAppUpdateCheckBox = new CheckBox();
			this._bookmarkedStoryAppUpdateCheckBox = new CheckBox();
			this._bookmarkedStoryAppUpdateLabel = new Label();
			this._pulseProductNewsLabel = new Label();
			this._followingAssetUpdatesLabel = new Label();
			this._followingUserUpdatesLabel = new Label();
			this.label23 = new Label();
			this._showAppSettingsLinkLabel = new LinkLabel();
			this._appSettingsPanel = new Panel();
			this._appSettingsTableLayoutPanel = new TableLayoutPanel();
			this.panel4 = new Panel();
			this.label30 = new Label();
			this.label29 = new Label();
			this.panel1 = new Panel();
			this.label21 = new Label();
			this.label19 = new Label();
			this.label1 = new Label();
			this.panel2 = new Panel();
			this._changeSettingsButton = new UltraButton();
			this._emailCheckBox = new CheckBox();
			this.panel3 = new Panel();
			this.label27 = new Label();
			this._emailLabel = new Label();
			this._saveWorker = new BackgroundWorker();
			this._checkSmtpWorker = new BackgroundWorker();
			this._mainTableLayoutPanel.SuspendLayout();
			this._appSettingsPanel.SuspendLayout();
			this._appSettingsTableLayoutPanel.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// _initializeWorker
			// 
			this._initializeWorker.WorkerSupportsCancellation = true;
			this._initializeWorker.DoWork += new DoWorkEventHandler(this._initializeWorker_DoWork);
			this._initializeWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this._initializeWorker_RunWorkerCompleted);
			// 
			// _mainTableLayoutPanel
			// 
			this._mainTableLayoutPanel.Anchor = AnchorStyles.Top;
			this._mainTableLayoutPanel.AutoSize = true;
			this._mainTableLayoutPanel.ColumnCount = 2;
			this._mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this._mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
			this._mainTableLayoutPanel.Controls.Add(this._ownedAssetCommentWallCheckBox, 1, 8);
			this._mainTableLayoutPanel.Controls.Add(this._ownedAssetCommentWallLabel, 0, 8);
			this._mainTableLayoutPanel.Controls.Add(this._commentWallCheckBox, 1, 7);
			this._mainTableLayoutPanel.Controls.Add(this._commentWallLabel, 0, 7);
			this._mainTableLayoutPanel.Controls.Add(this.label28, 0, 31);
			this._mainTableLayoutPanel.Controls.Add(this.emailSeperatorLabel, 0, 3);
			this._mainTableLayoutPanel.Controls.Add(this.label32, 0, 20);
			this._mainTableLayoutPanel.Controls.Add(this.label31, 0, 26);
			this._mainTableLayoutPanel.Controls.Add(this.label4, 0, 1);
			this._mainTableLayoutPanel.Controls.Add(this.label3, 1, 1);
			this._mainTableLayoutPanel.Controls.Add(this.label2, 0, 4);
			this._mainTableLayoutPanel.Controls.Add(this._acceptInviteLabel, 0, 5);
			this._mainTableLayoutPanel.Controls.Add(this._acceptInviteCheckBox, 1, 5);
			this._mainTableLayoutPanel.Controls.Add(this._followYouLabel, 0, 13);
			this._mainTableLayoutPanel.Controls.Add(this._followYouCheckBox, 1, 13);
			this._mainTableLayoutPanel.Controls.Add(this._followOwnedAssetLabel, 0, 14);
			this._mainTableLayoutPanel.Controls.Add(this._postWallLabel, 0, 18);
			this._mainTableLayoutPanel.Controls.Add(this._ownedAssetPostWallLabel, 0, 19);
			this._mainTableLayoutPanel.Controls.Add(this._commentOnYourPostLabel, 0, 6);
			this._mainTableLayoutPanel.Controls.Add(this._followOwnedAssetCheckBox, 1, 14);
			this._mainTableLayoutPanel.Controls.Add(this._postWallCheckBox, 1, 18);
			this._mainTableLayoutPanel.Controls.Add(this._ownedAssetPostWallCheckBox, 1, 19);
			this._mainTableLayoutPanel.Controls.Add(this._commentOnYourPostCheckBox, 1, 6);
			this._mainTableLayoutPanel.Controls.Add(this._commentAfterLabel, 0, 12);
			this._mainTableLayoutPanel.Controls.Add(this._commentOnLikedStoryLabel, 0, 9);
			this._mainTableLayoutPanel.Controls.Add(this._commentOnBookmarkStoryLabel, 0, 10);
			this._mainTableLayoutPanel.Controls.Add(this._likesLabel, 0, 17);
			this._mainTableLayoutPanel.Controls.Add(this._mentionsLabel, 0, 15);
			this._mainTableLayoutPanel.Controls.Add(this._mentionsOwnedAssetLabel, 0, 16);
			this._mainTableLayoutPanel.Controls.Add(this._commentsAfterMentionsLabel, 0, 11);
			this._mainTableLayoutPanel.Controls.Add(this._commentAfterCheckBox, 1, 12);
			this._mainTableLayoutPanel.Controls.Add(this._commentOnLikedStoryCheckBox, 1, 9);
			this._mainTableLayoutPanel.Controls.Add(this._commentOnBookmarkStoryCheckBox, 1, 10);
			this._mainTableLayoutPanel.Controls.Add(this._likesCheckBox, 1, 17);
			this._mainTableLayoutPanel.Controls.Add(this._mentionsCheckBox, 1, 15);
			this._mainTableLayoutPanel.Controls.Add(this._mentionsOwnedAssetCheckBox, 1, 16);
			this._mainTableLayoutPanel.Controls.Add(this._commentsAfterMentionsCheckBox, 1, 11);
			this._mainTableLayoutPanel.Controls.Add(this.label18, 0, 21);
			this._mainTableLayoutPanel.Controls.Add(this._followingUserUpdatesCheckBox, 1, 28);
			this._mainTableLayoutPanel.Controls.Add(this._followingAssetUpdatesCheckBox, 1, 29);
			this._mainTableLayoutPanel.Controls.Add(this._pulseProductNewsCheckBox, 1, 30);
			this._mainTableLayoutPanel.Controls.Add(this._ownedAppUpdateLabel, 0, 22);
			this._mainTableLayoutPanel.Controls.Add(this._ownedAppUpdateCheckBox, 1, 22);
			this._mainTableLayoutPanel.Controls.Add(this._bookmarkedStoryAppUpdateCheckBox, 1, 23);
			this._mainTableLayoutPanel.Controls.Add(this._bookmarkedStoryAppUpdateLabel, 0, 23);
			this._mainTableLayoutPanel.Controls.Add(this._pulseProductNewsLabel, 0, 30);
			this._mainTableLayoutPanel.Controls.Add(this._followingAssetUpdatesLabel, 0, 29);
			this._mainTableLayoutPanel.Controls.Add(this._followingUserUpdatesLabel, 0, 28);
			this._mainTableLayoutPanel.Controls.Add(this.label23, 0, 27);
			this._mainTableLayoutPanel.Controls.Add(this._showAppSettingsLinkLabel, 0, 24);
			this._mainTableLayoutPanel.Controls.Add(this._appSettingsPanel, 0, 25);
			this._mainTableLayoutPanel.Controls.Add(this.panel1, 0, 0);
			this._mainTableLayoutPanel.Controls.Add(this.panel2, 0, 32);
			this._mainTableLayoutPanel.Controls.Add(this._emailCheckBox, 1, 2);
			this._mainTableLayoutPanel.Controls.Add(this.panel3, 0, 2);
			this._mainTableLayoutPanel.Location = new Point(59, 41);
			this._mainTableLayoutPanel.Name = "_mainTableLayoutPanel";
			this._mainTableLayoutPanel.RowCount = 33;
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 65F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle());
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle());
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this._mainTableLayoutPanel.Size = new Size(510, 863);
			this._mainTableLayoutPanel.TabIndex = 0;
			this._mainTableLayoutPanel.Resize += new EventHandler(this._mainTableLayoutPanel_Resize);
			// 
			// _ownedAssetCommentWallCheckBox
			// 
			this._ownedAssetCommentWallCheckBox.AutoSize = true;
			this._ownedAssetCommentWallCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._ownedAssetCommentWallCheckBox.Dock = DockStyle.Fill;
			this._ownedAssetCommentWallCheckBox.Location = new Point(453, 240);
			this._ownedAssetCommentWallCheckBox.Name = "_ownedAssetCommentWallCheckBox";
			this._ownedAssetCommentWallCheckBox.Size = new Size(54, 18);
			this._ownedAssetCommentWallCheckBox.TabIndex = 20;
			this._ownedAssetCommentWallCheckBox.UseVisualStyleBackColor = false;
			this._ownedAssetCommentWallCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _ownedAssetCommentWallLabel
			// 
			this._ownedAssetCommentWallLabel.AutoSize = true;
			this._ownedAssetCommentWallLabel.Dock = DockStyle.Fill;
			this._ownedAssetCommentWallLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._ownedAssetCommentWallLabel.Location = new Point(30, 237);
			this._ownedAssetCommentWallLabel.Margin = new Padding(30, 0, 3, 0);
			this._ownedAssetCommentWallLabel.Name = "_ownedAssetCommentWallLabel";
			this._ownedAssetCommentWallLabel.Size = new Size(417, 24);
			this._ownedAssetCommentWallLabel.TabIndex = 19;
			this._ownedAssetCommentWallLabel.Text = "Comments on a post on the Wall of an asset you own";
			this._ownedAssetCommentWallLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _commentWallCheckBox
			// 
			this._commentWallCheckBox.AutoSize = true;
			this._commentWallCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._commentWallCheckBox.Dock = DockStyle.Fill;
			this._commentWallCheckBox.Location = new Point(453, 216);
			this._commentWallCheckBox.Name = "_commentWallCheckBox";
			this._commentWallCheckBox.Size = new Size(54, 18);
			this._commentWallCheckBox.TabIndex = 16;
			this._commentWallCheckBox.UseVisualStyleBackColor = false;
			this._commentWallCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _commentWallLabel
			// 
			this._commentWallLabel.AutoSize = true;
			this._commentWallLabel.Dock = DockStyle.Fill;
			this._commentWallLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._commentWallLabel.Location = new Point(30, 213);
			this._commentWallLabel.Margin = new Padding(30, 0, 3, 0);
			this._commentWallLabel.Name = "_commentWallLabel";
			this._commentWallLabel.Size = new Size(417, 24);
			this._commentWallLabel.TabIndex = 15;
			this._commentWallLabel.Text = "Comments on a post on your wall";
			this._commentWallLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label28
			// 
			this.label28.BackColor = Color.Gainsboro;
			this._mainTableLayoutPanel.SetColumnSpan(this.label28, 2);
			this.label28.Dock = DockStyle.Top;
			this.label28.Location = new Point(3, 801);
			this.label28.Margin = new Padding(3, 12, 3, 0);
			this.label28.Name = "label28";
			this.label28.Size = new Size(504, 1);
			this.label28.TabIndex = 53;
			// 
			// emailSeperatorLabel
			// 
			this.emailSeperatorLabel.BackColor = Color.Gainsboro;
			this._mainTableLayoutPanel.SetColumnSpan(this.emailSeperatorLabel, 2);
			this.emailSeperatorLabel.Dock = DockStyle.Top;
			this.emailSeperatorLabel.ForeColor = Color.Firebrick;
			this.emailSeperatorLabel.Location = new Point(3, 129);
			this.emailSeperatorLabel.Margin = new Padding(3, 12, 3, 0);
			this.emailSeperatorLabel.Name = "emailSeperatorLabel";
			this.emailSeperatorLabel.Padding = new Padding(5, 0, 0, 2);
			this.emailSeperatorLabel.Size = new Size(504, 1);
			this.emailSeperatorLabel.TabIndex = 5;
			this.emailSeperatorLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label32
			// 
			this.label32.BackColor = Color.Gainsboro;
			this._mainTableLayoutPanel.SetColumnSpan(this.label32, 2);
			this.label32.Dock = DockStyle.Top;
			this.label32.Location = new Point(3, 537);
			this.label32.Margin = new Padding(3, 12, 3, 0);
			this.label32.Name = "label32";
			this.label32.Size = new Size(504, 1);
			this.label32.TabIndex = 37;
			// 
			// label31
			// 
			this.label31.BackColor = Color.Gainsboro;
			this._mainTableLayoutPanel.SetColumnSpan(this.label31, 2);
			this.label31.Dock = DockStyle.Top;
			this.label31.Location = new Point(3, 681);
			this.label31.Margin = new Padding(3, 12, 3, 0);
			this.label31.Name = "label31";
			this.label31.Size = new Size(504, 1);
			this.label31.TabIndex = 45;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Dock = DockStyle.Fill;
			this.label4.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new Point(3, 65);
			this.label4.Name = "label4";
			this.label4.Size = new Size(444, 24);
			this.label4.TabIndex = 1;
			this.label4.Text = "Send notifications to:";
			this.label4.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Dock = DockStyle.Fill;
			this.label3.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new Point(453, 65);
			this.label3.Name = "label3";
			this.label3.Size = new Size(54, 24);
			this.label3.TabIndex = 2;
			this.label3.Text = "Enabled";
			this.label3.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Dock = DockStyle.Fill;
			this.label2.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new Point(3, 141);
			this.label2.Name = "label2";
			this.label2.Size = new Size(444, 24);
			this.label2.TabIndex = 6;
			this.label2.Text = "Send a notification when someone:";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _acceptInviteLabel
			// 
			this._acceptInviteLabel.AutoSize = true;
			this._acceptInviteLabel.Dock = DockStyle.Fill;
			this._acceptInviteLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._acceptInviteLabel.Location = new Point(30, 165);
			this._acceptInviteLabel.Margin = new Padding(30, 0, 3, 0);
			this._acceptInviteLabel.Name = "_acceptInviteLabel";
			this._acceptInviteLabel.Size = new Size(417, 24);
			this._acceptInviteLabel.TabIndex = 7;
			this._acceptInviteLabel.Text = "Accepts your Newsfeed invitation";
			this._acceptInviteLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _acceptInviteCheckBox
			// 
			this._acceptInviteCheckBox.AutoSize = true;
			this._acceptInviteCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._acceptInviteCheckBox.Dock = DockStyle.Fill;
			this._acceptInviteCheckBox.Location = new Point(453, 168);
			this._acceptInviteCheckBox.Name = "_acceptInviteCheckBox";
			this._acceptInviteCheckBox.Size = new Size(54, 18);
			this._acceptInviteCheckBox.TabIndex = 8;
			this._acceptInviteCheckBox.UseVisualStyleBackColor = false;
			this._acceptInviteCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _followYouLabel
			// 
			this._followYouLabel.AutoSize = true;
			this._followYouLabel.Dock = DockStyle.Fill;
			this._followYouLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._followYouLabel.Location = new Point(30, 357);
			this._followYouLabel.Margin = new Padding(30, 0, 3, 0);
			this._followYouLabel.Name = "_followYouLabel";
			this._followYouLabel.Size = new Size(417, 24);
			this._followYouLabel.TabIndex = 9;
			this._followYouLabel.Text = "Follows you";
			this._followYouLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _followYouCheckBox
			// 
			this._followYouCheckBox.AutoSize = true;
			this._followYouCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._followYouCheckBox.Dock = DockStyle.Fill;
			this._followYouCheckBox.Location = new Point(453, 360);
			this._followYouCheckBox.Name = "_followYouCheckBox";
			this._followYouCheckBox.Size = new Size(54, 18);
			this._followYouCheckBox.TabIndex = 10;
			this._followYouCheckBox.UseVisualStyleBackColor = false;
			this._followYouCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _followOwnedAssetLabel
			// 
			this._followOwnedAssetLabel.AutoSize = true;
			this._followOwnedAssetLabel.Dock = DockStyle.Fill;
			this._followOwnedAssetLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._followOwnedAssetLabel.Location = new Point(30, 381);
			this._followOwnedAssetLabel.Margin = new Padding(30, 0, 3, 0);
			this._followOwnedAssetLabel.Name = "_followOwnedAssetLabel";
			this._followOwnedAssetLabel.Size = new Size(417, 24);
			this._followOwnedAssetLabel.TabIndex = 11;
			this._followOwnedAssetLabel.Text = "Follows an asset you own";
			this._followOwnedAssetLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _postWallLabel
			// 
			this._postWallLabel.AutoSize = true;
			this._postWallLabel.Dock = DockStyle.Fill;
			this._postWallLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._postWallLabel.Location = new Point(30, 477);
			this._postWallLabel.Margin = new Padding(30, 0, 3, 0);
			this._postWallLabel.Name = "_postWallLabel";
			this._postWallLabel.Size = new Size(417, 24);
			this._postWallLabel.TabIndex = 13;
			this._postWallLabel.Text = "Posts on your Wall";
			this._postWallLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _ownedAssetPostWallLabel
			// 
			this._ownedAssetPostWallLabel.AutoSize = true;
			this._ownedAssetPostWallLabel.Dock = DockStyle.Fill;
			this._ownedAssetPostWallLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._ownedAssetPostWallLabel.Location = new Point(30, 501);
			this._ownedAssetPostWallLabel.Margin = new Padding(30, 0, 3, 0);
			this._ownedAssetPostWallLabel.Name = "_ownedAssetPostWallLabel";
			this._ownedAssetPostWallLabel.Size = new Size(417, 24);
			this._ownedAssetPostWallLabel.TabIndex = 17;
			this._ownedAssetPostWallLabel.Text = "Posts on the Wall of an asset you own";
			this._ownedAssetPostWallLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _commentOnYourPostLabel
			// 
			this._commentOnYourPostLabel.AutoSize = true;
			this._commentOnYourPostLabel.Dock = DockStyle.Fill;
			this._commentOnYourPostLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._commentOnYourPostLabel.Location = new Point(30, 189);
			this._commentOnYourPostLabel.Margin = new Padding(30, 0, 3, 0);
			this._commentOnYourPostLabel.Name = "_commentOnYourPostLabel";
			this._commentOnYourPostLabel.Size = new Size(417, 24);
			this._commentOnYourPostLabel.TabIndex = 21;
			this._commentOnYourPostLabel.Text = "Comments on your post";
			this._commentOnYourPostLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _followOwnedAssetCheckBox
			// 
			this._followOwnedAssetCheckBox.AutoSize = true;
			this._followOwnedAssetCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._followOwnedAssetCheckBox.Dock = DockStyle.Fill;
			this._followOwnedAssetCheckBox.Location = new Point(453, 384);
			this._followOwnedAssetCheckBox.Name = "_followOwnedAssetCheckBox";
			this._followOwnedAssetCheckBox.Size = new Size(54, 18);
			this._followOwnedAssetCheckBox.TabIndex = 12;
			this._followOwnedAssetCheckBox.UseVisualStyleBackColor = false;
			this._followOwnedAssetCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _postWallCheckBox
			// 
			this._postWallCheckBox.AutoSize = true;
			this._postWallCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._postWallCheckBox.Dock = DockStyle.Fill;
			this._postWallCheckBox.Location = new Point(453, 480);
			this._postWallCheckBox.Name = "_postWallCheckBox";
			this._postWallCheckBox.Size = new Size(54, 18);
			this._postWallCheckBox.TabIndex = 14;
			this._postWallCheckBox.UseVisualStyleBackColor = false;
			this._postWallCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _ownedAssetPostWallCheckBox
			// 
			this._ownedAssetPostWallCheckBox.AutoSize = true;
			this._ownedAssetPostWallCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._ownedAssetPostWallCheckBox.Dock = DockStyle.Fill;
			this._ownedAssetPostWallCheckBox.Location = new Point(453, 504);
			this._ownedAssetPostWallCheckBox.Name = "_ownedAssetPostWallCheckBox";
			this._ownedAssetPostWallCheckBox.Size = new Size(54, 18);
			this._ownedAssetPostWallCheckBox.TabIndex = 18;
			this._ownedAssetPostWallCheckBox.UseVisualStyleBackColor = false;
			this._ownedAssetPostWallCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _commentOnYourPostCheckBox
			// 
			this._commentOnYourPostCheckBox.AutoSize = true;
			this._commentOnYourPostCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._commentOnYourPostCheckBox.Dock = DockStyle.Fill;
			this._commentOnYourPostCheckBox.Location = new Point(453, 192);
			this._commentOnYourPostCheckBox.Name = "_commentOnYourPostCheckBox";
			this._commentOnYourPostCheckBox.Size = new Size(54, 18);
			this._commentOnYourPostCheckBox.TabIndex = 22;
			this._commentOnYourPostCheckBox.UseVisualStyleBackColor = false;
			this._commentOnYourPostCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _commentAfterLabel
			// 
			this._commentAfterLabel.AutoSize = true;
			this._commentAfterLabel.Dock = DockStyle.Fill;
			this._commentAfterLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._commentAfterLabel.Location = new Point(30, 333);
			this._commentAfterLabel.Margin = new Padding(30, 0, 3, 0);
			this._commentAfterLabel.Name = "_commentAfterLabel";
			this._commentAfterLabel.Size = new Size(417, 24);
			this._commentAfterLabel.TabIndex = 23;
			this._commentAfterLabel.Text = "Comments after you on a story";
			this._commentAfterLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _commentOnLikedStoryLabel
			// 
			this._commentOnLikedStoryLabel.AutoSize = true;
			this._commentOnLikedStoryLabel.Dock = DockStyle.Fill;
			this._commentOnLikedStoryLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._commentOnLikedStoryLabel.Location = new Point(30, 261);
			this._commentOnLikedStoryLabel.Margin = new Padding(30, 0, 3, 0);
			this._commentOnLikedStoryLabel.Name = "_commentOnLikedStoryLabel";
			this._commentOnLikedStoryLabel.Size = new Size(417, 24);
			this._commentOnLikedStoryLabel.TabIndex = 25;
			this._commentOnLikedStoryLabel.Text = "Comments on a story you like";
			this._commentOnLikedStoryLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _commentOnBookmarkStoryLabel
			// 
			this._commentOnBookmarkStoryLabel.AutoSize = true;
			this._commentOnBookmarkStoryLabel.Dock = DockStyle.Fill;
			this._commentOnBookmarkStoryLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._commentOnBookmarkStoryLabel.Location = new Point(30, 285);
			this._commentOnBookmarkStoryLabel.Margin = new Padding(30, 0, 3, 0);
			this._commentOnBookmarkStoryLabel.Name = "_commentOnBookmarkStoryLabel";
			this._commentOnBookmarkStoryLabel.Size = new Size(417, 24);
			this._commentOnBookmarkStoryLabel.TabIndex = 27;
			this._commentOnBookmarkStoryLabel.Text = "Comments on a story you have bookmarked";
			this._commentOnBookmarkStoryLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _likesLabel
			// 
			this._likesLabel.AutoSize = true;
			this._likesLabel.Dock = DockStyle.Fill;
			this._likesLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._likesLabel.Location = new Point(30, 453);
			this._likesLabel.Margin = new Padding(30, 0, 3, 0);
			this._likesLabel.Name = "_likesLabel";
			this._likesLabel.Size = new Size(417, 24);
			this._likesLabel.TabIndex = 29;
			this._likesLabel.Text = "Likes your post or comment";
			this._likesLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _mentionsLabel
			// 
			this._mentionsLabel.AutoSize = true;
			this._mentionsLabel.Dock = DockStyle.Fill;
			this._mentionsLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._mentionsLabel.Location = new Point(30, 405);
			this._mentionsLabel.Margin = new Padding(30, 0, 3, 0);
			this._mentionsLabel.Name = "_mentionsLabel";
			this._mentionsLabel.Size = new Size(417, 24);
			this._mentionsLabel.TabIndex = 31;
			this._mentionsLabel.Text = "Mentions you in a post or comment";
			this._mentionsLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _mentionsOwnedAssetLabel
			// 
			this._mentionsOwnedAssetLabel.AutoSize = true;
			this._mentionsOwnedAssetLabel.Dock = DockStyle.Fill;
			this._mentionsOwnedAssetLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._mentionsOwnedAssetLabel.Location = new Point(30, 429);
			this._mentionsOwnedAssetLabel.Margin = new Padding(30, 0, 3, 0);
			this._mentionsOwnedAssetLabel.Name = "_mentionsOwnedAssetLabel";
			this._mentionsOwnedAssetLabel.Size = new Size(417, 24);
			this._mentionsOwnedAssetLabel.TabIndex = 33;
			this._mentionsOwnedAssetLabel.Text = "Mentions an asset you own in a post or comment";
			this._mentionsOwnedAssetLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _commentsAfterMentionsLabel
			// 
			this._commentsAfterMentionsLabel.AutoSize = true;
			this._commentsAfterMentionsLabel.Dock = DockStyle.Fill;
			this._commentsAfterMentionsLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._commentsAfterMentionsLabel.Location = new Point(30, 309);
			this._commentsAfterMentionsLabel.Margin = new Padding(30, 0, 3, 0);
			this._commentsAfterMentionsLabel.Name = "_commentsAfterMentionsLabel";
			this._commentsAfterMentionsLabel.Size = new Size(417, 24);
			this._commentsAfterMentionsLabel.TabIndex = 35;
			this._commentsAfterMentionsLabel.Text = "Comments on a story you were mentioned in";
			this._commentsAfterMentionsLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _commentAfterCheckBox
			// 
			this._commentAfterCheckBox.AutoSize = true;
			this._commentAfterCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._commentAfterCheckBox.Dock = DockStyle.Fill;
			this._commentAfterCheckBox.Location = new Point(453, 336);
			this._commentAfterCheckBox.Name = "_commentAfterCheckBox";
			this._commentAfterCheckBox.Size = new Size(54, 18);
			this._commentAfterCheckBox.TabIndex = 24;
			this._commentAfterCheckBox.UseVisualStyleBackColor = false;
			this._commentAfterCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _commentOnLikedStoryCheckBox
			// 
			this._commentOnLikedStoryCheckBox.AutoSize = true;
			this._commentOnLikedStoryCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._commentOnLikedStoryCheckBox.Dock = DockStyle.Fill;
			this._commentOnLikedStoryCheckBox.Location = new Point(453, 264);
			this._commentOnLikedStoryCheckBox.Name = "_commentOnLikedStoryCheckBox";
			this._commentOnLikedStoryCheckBox.Size = new Size(54, 18);
			this._commentOnLikedStoryCheckBox.TabIndex = 26;
			this._commentOnLikedStoryCheckBox.UseVisualStyleBackColor = false;
			this._commentOnLikedStoryCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _commentOnBookmarkStoryCheckBox
			// 
			this._commentOnBookmarkStoryCheckBox.AutoSize = true;
			this._commentOnBookmarkStoryCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._commentOnBookmarkStoryCheckBox.Dock = DockStyle.Fill;
			this._commentOnBookmarkStoryCheckBox.Location = new Point(453, 288);
			this._commentOnBookmarkStoryCheckBox.Name = "_commentOnBookmarkStoryCheckBox";
			this._commentOnBookmarkStoryCheckBox.Size = new Size(54, 18);
			this._commentOnBookmarkStoryCheckBox.TabIndex = 28;
			this._commentOnBookmarkStoryCheckBox.UseVisualStyleBackColor = false;
			this._commentOnBookmarkStoryCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _likesCheckBox
			// 
			this._likesCheckBox.AutoSize = true;
			this._likesCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._likesCheckBox.Dock = DockStyle.Fill;
			this._likesCheckBox.Location = new Point(453, 456);
			this._likesCheckBox.Name = "_likesCheckBox";
			this._likesCheckBox.Size = new Size(54, 18);
			this._likesCheckBox.TabIndex = 30;
			this._likesCheckBox.UseVisualStyleBackColor = false;
			this._likesCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _mentionsCheckBox
			// 
			this._mentionsCheckBox.AutoSize = true;
			this._mentionsCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._mentionsCheckBox.Dock = DockStyle.Fill;
			this._mentionsCheckBox.Location = new Point(453, 408);
			this._mentionsCheckBox.Name = "_mentionsCheckBox";
			this._mentionsCheckBox.Size = new Size(54, 18);
			this._mentionsCheckBox.TabIndex = 32;
			this._mentionsCheckBox.UseVisualStyleBackColor = false;
			this._mentionsCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _mentionsOwnedAssetCheckBox
			// 
			this._mentionsOwnedAssetCheckBox.AutoSize = true;
			this._mentionsOwnedAssetCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._mentionsOwnedAssetCheckBox.Dock = DockStyle.Fill;
			this._mentionsOwnedAssetCheckBox.Location = new Point(453, 432);
			this._mentionsOwnedAssetCheckBox.Name = "_mentionsOwnedAssetCheckBox";
			this._mentionsOwnedAssetCheckBox.Size = new Size(54, 18);
			this._mentionsOwnedAssetCheckBox.TabIndex = 34;
			this._mentionsOwnedAssetCheckBox.UseVisualStyleBackColor = false;
			this._mentionsOwnedAssetCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _commentsAfterMentionsCheckBox
			// 
			this._commentsAfterMentionsCheckBox.AutoSize = true;
			this._commentsAfterMentionsCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._commentsAfterMentionsCheckBox.Dock = DockStyle.Fill;
			this._commentsAfterMentionsCheckBox.Location = new Point(453, 312);
			this._commentsAfterMentionsCheckBox.Name = "_commentsAfterMentionsCheckBox";
			this._commentsAfterMentionsCheckBox.Size = new Size(54, 18);
			this._commentsAfterMentionsCheckBox.TabIndex = 36;
			this._commentsAfterMentionsCheckBox.UseVisualStyleBackColor = false;
			this._commentsAfterMentionsCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Dock = DockStyle.Fill;
			this.label18.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label18.Location = new Point(3, 549);
			this.label18.Name = "label18";
			this.label18.Size = new Size(444, 24);
			this.label18.TabIndex = 38;
			this.label18.Text = "Also send a notification if an Application:";
			this.label18.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _followingUserUpdatesCheckBox
			// 
			this._followingUserUpdatesCheckBox.AutoSize = true;
			this._followingUserUpdatesCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._followingUserUpdatesCheckBox.Dock = DockStyle.Fill;
			this._followingUserUpdatesCheckBox.Location = new Point(453, 720);
			this._followingUserUpdatesCheckBox.Name = "_followingUserUpdatesCheckBox";
			this._followingUserUpdatesCheckBox.Size = new Size(54, 18);
			this._followingUserUpdatesCheckBox.TabIndex = 48;
			this._followingUserUpdatesCheckBox.UseVisualStyleBackColor = false;
			this._followingUserUpdatesCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _followingAssetUpdatesCheckBox
			// 
			this._followingAssetUpdatesCheckBox.AutoSize = true;
			this._followingAssetUpdatesCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._followingAssetUpdatesCheckBox.Dock = DockStyle.Fill;
			this._followingAssetUpdatesCheckBox.Location = new Point(453, 744);
			this._followingAssetUpdatesCheckBox.Name = "_followingAssetUpdatesCheckBox";
			this._followingAssetUpdatesCheckBox.Size = new Size(54, 18);
			this._followingAssetUpdatesCheckBox.TabIndex = 50;
			this._followingAssetUpdatesCheckBox.UseVisualStyleBackColor = false;
			this._followingAssetUpdatesCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _pulseProductNewsCheckBox
			// 
			this._pulseProductNewsCheckBox.AutoSize = true;
			this._pulseProductNewsCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._pulseProductNewsCheckBox.Dock = DockStyle.Fill;
			this._pulseProductNewsCheckBox.Location = new Point(453, 768);
			this._pulseProductNewsCheckBox.Name = "_pulseProductNewsCheckBox";
			this._pulseProductNewsCheckBox.Size = new Size(54, 18);
			this._pulseProductNewsCheckBox.TabIndex = 52;
			this._pulseProductNewsCheckBox.UseVisualStyleBackColor = false;
			this._pulseProductNewsCheckBox.Visible = false;
			this._pulseProductNewsCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _ownedAppUpdateLabel
			// 
			this._ownedAppUpdateLabel.AutoSize = true;
			this._ownedAppUpdateLabel.Dock = DockStyle.Fill;
			this._ownedAppUpdateLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._ownedAppUpdateLabel.Location = new Point(30, 573);
			this._ownedAppUpdateLabel.Margin = new Padding(30, 0, 3, 0);
			this._ownedAppUpdateLabel.Name = "_ownedAppUpdateLabel";
			this._ownedAppUpdateLabel.Size = new Size(417, 24);
			this._ownedAppUpdateLabel.TabIndex = 39;
			this._ownedAppUpdateLabel.Text = "Posts a status update for an asset you own";
			this._ownedAppUpdateLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _ownedAppUpdateCheckBox
			// 
			this._ownedAppUpdateCheckBox.AutoSize = true;
			this._ownedAppUpdateCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._ownedAppUpdateCheckBox.Dock = DockStyle.Fill;
			this._ownedAppUpdateCheckBox.Location = new Point(453, 576);
			this._ownedAppUpdateCheckBox.Name = "_ownedAppUpdateCheckBox";
			this._ownedAppUpdateCheckBox.Size = new Size(54, 18);
			this._ownedAppUpdateCheckBox.TabIndex = 40;
			this._ownedAppUpdateCheckBox.UseVisualStyleBackColor = false;
			this._ownedAppUpdateCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _bookmarkedStoryAppUpdateCheckBox
			// 
			this._bookmarkedStoryAppUpdateCheckBox.AutoSize = true;
			this._bookmarkedStoryAppUpdateCheckBox.CheckAlign = ContentAlignment.MiddleCenter;
			this._bookmarkedStoryAppUpdateCheckBox.Dock = DockStyle.Fill;
			this._bookmarkedStoryAppUpdateCheckBox.Location = new Point(453, 600);
			this._bookmarkedStoryAppUpdateCheckBox.Name = "_bookmarkedStoryAppUpdateCheckBox";
			this._bookmarkedStoryAppUpdateCheckBox.Size = new Size(54, 18);
			this._bookmarkedStoryAppUpdateCheckBox.TabIndex = 42;
			this._bookmarkedStoryAppUpdateCheckBox.UseVisualStyleBackColor = false;
			this._bookmarkedStoryAppUpdateCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// _bookmarkedStoryAppUpdateLabel
			// 
			this._bookmarkedStoryAppUpdateLabel.AutoSize = true;
			this._bookmarkedStoryAppUpdateLabel.Dock = DockStyle.Fill;
			this._bookmarkedStoryAppUpdateLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._bookmarkedStoryAppUpdateLabel.Location = new Point(30, 597);
			this._bookmarkedStoryAppUpdateLabel.Margin = new Padding(30, 0, 3, 0);
			this._bookmarkedStoryAppUpdateLabel.Name = "_bookmarkedStoryAppUpdateLabel";
			this._bookmarkedStoryAppUpdateLabel.Size = new Size(417, 24);
			this._bookmarkedStoryAppUpdateLabel.TabIndex = 41;
			this._bookmarkedStoryAppUpdateLabel.Text = "Updates a story you have bookmarked";
			this._bookmarkedStoryAppUpdateLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _pulseProductNewsLabel
			// 
			this._pulseProductNewsLabel.AutoSize = true;
			this._pulseProductNewsLabel.Dock = DockStyle.Fill;
			this._pulseProductNewsLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._pulseProductNewsLabel.Location = new Point(30, 765);
			this._pulseProductNewsLabel.Margin = new Padding(30, 0, 3, 0);
			this._pulseProductNewsLabel.Name = "_pulseProductNewsLabel";
			this._pulseProductNewsLabel.Size = new Size(417, 24);
			this._pulseProductNewsLabel.TabIndex = 51;
			this._pulseProductNewsLabel.Text = "Melretro product news";
			this._pulseProductNewsLabel.TextAlign = ContentAlignment.MiddleLeft;
			this._pulseProductNewsLabel.Visible = false;
			// 
			// _followingAssetUpdatesLabel
			// 
			this._followingAssetUpdatesLabel.AutoSize = true;
			this._followingAssetUpdatesLabel.Dock = DockStyle.Fill;
			this._followingAssetUpdatesLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._followingAssetUpdatesLabel.Location = new Point(30, 741);
			this._followingAssetUpdatesLabel.Margin = new Padding(30, 0, 3, 0);
			this._followingAssetUpdatesLabel.Name = "_followingAssetUpdatesLabel";
			this._followingAssetUpdatesLabel.Size = new Size(417, 24);
			this._followingAssetUpdatesLabel.TabIndex = 49;
			this._followingAssetUpdatesLabel.Text = "Profile changes for Applications or Servers you follow";
			this._followingAssetUpdatesLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _followingUserUpdatesLabel
			// 
			this._followingUserUpdatesLabel.AutoSize = true;
			this._followingUserUpdatesLabel.Dock = DockStyle.Fill;
			this._followingUserUpdatesLabel.ForeColor = Color.FromArgb(50, 50, 50);
			this._followingUserUpdatesLabel.Location = new Point(30, 717);
			this._followingUserUpdatesLabel.Margin = new Padding(30, 0, 3, 0);
			this._followingUserUpdatesLabel.Name = "_followingUserUpdatesLabel";
			this._followingUserUpdatesLabel.Size = new Size(417, 24);
			this._followingUserUpdatesLabel.TabIndex = 47;
			this._followingUserUpdatesLabel.Text = "Profile changes for coworkers you follow";
			this._followingUserUpdatesLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.label23.Dock = DockStyle.Fill;
			this.label23.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label23.Location = new Point(3, 693);
			this.label23.Name = "label23";
			this.label23.Size = new Size(444, 24);
			this.label23.TabIndex = 46;
			this.label23.Text = "Also allow News Service to send updates about…";
			this.label23.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// _showAppSettingsLinkLabel
			// 
			this._showAppSettingsLinkLabel.Dock = DockStyle.Fill;
			this._showAppSettingsLinkLabel.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this._showAppSettingsLinkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
			this._showAppSettingsLinkLabel.LinkColor = Color.FromArgb(59, 89, 152);
			this._showAppSettingsLinkLabel.Location = new Point(30, 621);
			this._showAppSettingsLinkLabel.Margin = new Padding(30, 0, 3, 0);
			this._showAppSettingsLinkLabel.Name = "_showAppSettingsLinkLabel";
			this._showAppSettingsLinkLabel.Size = new Size(417, 24);
			this._showAppSettingsLinkLabel.TabIndex = 43;
			this._showAppSettingsLinkLabel.TabStop = true;
			this._showAppSettingsLinkLabel.Text = "Override notification settings for individual Applications";
			this._showAppSettingsLinkLabel.TextAlign = ContentAlignment.MiddleLeft;
			this._showAppSettingsLinkLabel.Visible = false;
			this._showAppSettingsLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this._showAppSettingsLinkLabel_LinkClicked);
			// 
			// _appSettingsPanel
			// 
			this._mainTableLayoutPanel.SetColumnSpan(this._appSettingsPanel, 2);
			this._appSettingsPanel.Controls.Add(this._appSettingsTableLayoutPanel);
			this._appSettingsPanel.Location = new Point(3, 648);
			this._appSettingsPanel.Name = "_appSettingsPanel";
			this._appSettingsPanel.Size = new Size(504, 18);
			this._appSettingsPanel.TabIndex = 44;
			// 
			// _appSettingsTableLayoutPanel
			// 
			this._appSettingsTableLayoutPanel.ColumnCount = 2;
			this._appSettingsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this._appSettingsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
			this._appSettingsTableLayoutPanel.Controls.Add(this.panel4, 0, 0);
			this._appSettingsTableLayoutPanel.Location = new Point(50, 0);
			this._appSettingsTableLayoutPanel.Name = "_appSettingsTableLayoutPanel";
			this._appSettingsTableLayoutPanel.RowCount = 2;
			this._appSettingsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this._appSettingsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			this._appSettingsTableLayoutPanel.Size = new Size(457, 52);
			this._appSettingsTableLayoutPanel.TabIndex = 0;
			// 
			// panel4
			// 
			this._appSettingsTableLayoutPanel.SetColumnSpan(this.panel4, 2);
			this.panel4.Controls.Add(this.label30);
			this.panel4.Controls.Add(this.label29);
			this.panel4.Dock = DockStyle.Fill;
			this.panel4.Location = new Point(3, 3);
			this.panel4.Name = "panel4";
			this.panel4.Size = new Size(451, 24);
			this.panel4.TabIndex = 36;
			// 
			// label30
			// 
			this.label30.BackColor = Color.Gainsboro;
			this.label30.Location = new Point(0, 20);
			this.label30.Name = "label30";
			this.label30.Size = new Size(451, 1);
			this.label30.TabIndex = 1;
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.label29.ForeColor = SystemColors.ControlText;
			this.label29.Location = new Point(0, 0);
			this.label29.Name = "label29";
			this.label29.Size = new Size(353, 15);
			this.label29.TabIndex = 0;
			this.label29.Text = "Enable or disable all notifications from the selected application.";
			this.label29.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			this._mainTableLayoutPanel.SetColumnSpan(this.panel1, 2);
			this.panel1.Controls.Add(this.label21);
			this.panel1.Controls.Add(this.label19);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(504, 59);
			this.panel1.TabIndex = 0;
			// 
			// label21
			// 
			this.label21.BackColor = Color.Gainsboro;
			this.label21.Location = new Point(2, 20);
			this.label21.Name = "label21";
			this.label21.Size = new Size(500, 1);
			this.label21.TabIndex = 1;
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label19.Location = new Point(3, 0);
			this.label19.Name = "label19";
			this.label19.Size = new Size(86, 16);
			this.label19.TabIndex = 0;
			this.label19.Text = "Notifications";
			this.label19.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new Point(3, 25);
			this.label1.Name = "label1";
			this.label1.Size = new Size(504, 34);
			this.label1.TabIndex = 0;
			this.label1.Text = "To control which notifications you receive from the Melretro News Service, use the checkboxes below.";
			// 
			// panel2
			// 
			this._mainTableLayoutPanel.SetColumnSpan(this.panel2, 2);
			this.panel2.Controls.Add(this._changeSettingsButton);
			this.panel2.Dock = DockStyle.Top;
			this.panel2.Location = new Point(3, 816);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(504, 24);
			this.panel2.TabIndex = 54;
			// 
			// _changeSettingsButton
			// 
			this._changeSettingsButton.Anchor = AnchorStyles.Bottom;
			appearance1.BackColor = Color.FromArgb(255, 192, 57);
			appearance1.BackColor2 = Color.FromArgb(255, 146, 13);
			appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance1.BorderColor = Color.FromArgb(222, 110, 0);
			appearance1.ForeColor = Color.White;
			this._changeSettingsButton.Appearance = appearance1;
			this._changeSettingsButton.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this._changeSettingsButton.Location = new Point(177, 0);
			this._changeSettingsButton.Name = "_changeSettingsButton";
			this._changeSettingsButton.ShowFocusRect = false;
			this._changeSettingsButton.ShowOutline = false;
			this._changeSettingsButton.Size = new Size(150, 23);
			this._changeSettingsButton.TabIndex = 0;
			this._changeSettingsButton.Text = "Save Changes";
			this._changeSettingsButton.UseAppStyling = false;
			this._changeSettingsButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
			this._changeSettingsButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this._changeSettingsButton.Click += new EventHandler(this._changeSettingsButton_Click);
			// 
			// _emailCheckBox
			// 
			this._emailCheckBox.AutoSize = true;
			this._emailCheckBox.CheckAlign = ContentAlignment.TopCenter;
			this._emailCheckBox.Dock = DockStyle.Fill;
			this._emailCheckBox.Location = new Point(453, 95);
			this._emailCheckBox.Margin = new Padding(3, 6, 3, 3);
			this._emailCheckBox.Name = "_emailCheckBox";
			this._emailCheckBox.Size = new Size(54, 19);
			this._emailCheckBox.TabIndex = 4;
			this._emailCheckBox.UseVisualStyleBackColor = false;
			this._emailCheckBox.CheckedChanged += new EventHandler(this.CheckedChanged);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.label27);
			this.panel3.Controls.Add(this._emailLabel);
			this.panel3.Location = new Point(3, 92);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(444, 22);
			this.panel3.TabIndex = 3;
			// 
			// label27
			// 
			this.label27.AutoSize = true;
			this.label27.ForeColor = Color.Black;
			this.label27.Location = new Point(27, 1);
			this.label27.Margin = new Padding(30, 0, 3, 0);
			this.label27.Name = "label27";
			this.label27.Size = new Size(42, 15);
			this.label27.TabIndex = 1;
			this.label27.Text = "Email:";
			// 
			// _emailLabel
			// 
			this._emailLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this._emailLabel.AutoEllipsis = true;
			this._emailLabel.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this._emailLabel.ForeColor = Color.Black;
			this._emailLabel.Location = new Point(68, 1);
			this._emailLabel.Margin = new Padding(30, 0, 3, 0);
			this._emailLabel.Name = "_emailLabel";
			this._emailLabel.Size = new Size(373, 15);
			this._emailLabel.TabIndex = 0;
			this._emailLabel.Text = "me@company.example";
			// 
			// _saveWorker
			// 
			this._saveWorker.WorkerSupportsCancellation = true;
			this._saveWorker.DoWork += new DoWorkEventHandler(this._saveWorker_DoWork);
			this._saveWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this._saveWorker_RunWorkerCompleted);
			// 
			// _checkSmtpWorker
			// 
			this._checkSmtpWorker.WorkerSupportsCancellation = true;
			// 
			// NotificationSettings
			// 
			this.AutoScaleDimensions = new SizeF(7F, 15F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.Transparent;
			this.Controls.Add(this._mainTableLayoutPanel);
			this.Font = new Font("Arial", 9F);
			this.Name = "NotificationSettings";
			this.Size = new Size(629, 906);
			this._mainTableLayoutPanel.ResumeLayout(false);
			this._mainTableLayoutPanel.PerformLayout();
			this._appSettingsPanel.ResumeLayout(false);
			this._appSettingsTableLayoutPanel.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}

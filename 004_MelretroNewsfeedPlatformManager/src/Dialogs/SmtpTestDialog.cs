/*
 * Sends a test email through a given SMTP configuration. The constructor prefills the sender,
 * subject and body. The Send click checks To and Subject, then passes the configuration and typed
 * fields to the application controller. The dialog closes with OK on success, or shows the error
 * and stays open.
 */
using System;
using System.Windows.Forms;
using Melretro.Newsfeed.Core.DataModel;

namespace Melretro.Newsfeed.PlatformManager.Dialogs
{
    public partial class SmtpTestDialog : Form
    {
        private SmtpConfiguration _smtpConfiguration;

        public SmtpTestDialog(SmtpConfiguration config)
        {
            InitializeComponent();
            _smtpConfiguration = config;
            // The disabled sender box shows SenderName, or SenderAddress when the name is blank or
            // whitespace.
            _fromTextBox.Text = string.IsNullOrWhiteSpace(config.SenderName) ? config.SenderAddress : config.SenderName;
            _subjectTextbox.Text = "Newsfeed Notification Server Test";
            _messageTextbox.Text = @"It worked!";
        }

        /// <summary>
        /// Checks To before Subject and reports only the first empty field; Message may be blank.
        /// </summary>
        private bool ValidateFields()
        {
            if (string.IsNullOrWhiteSpace(_toTextbox.Text))
            {
                ApplicationMessageBox.ShowInfo(this, @"Please specify a To email address.");
                return false;
            }
            if (string.IsNullOrWhiteSpace(_subjectTextbox.Text))
            {
                ApplicationMessageBox.ShowInfo(this, @"Please specify a Subject.");
                return false;
            }
            return true;
        }
        
        private void _sendButton_Click(object sender, EventArgs e)
        {
            if (!ValidateFields()) return;

            try
            {
                ApplicationController.Default.TestPulseNotificationProvider(_smtpConfiguration, _toTextbox.Text,
                                                                            _subjectTextbox.Text, _messageTextbox.Text);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // The dialog stays open, so the user can edit the fields and send again.
                ApplicationMessageBox.ShowError(this, @"An error occurred while sending the test email.", ex);
            }
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}

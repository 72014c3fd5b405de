/*
 * Sends one plain-text message per call through SMTP. The message and an SmtpClient are built
 * afresh from the settings each time and both are disposed afterwards.
 */
using System;
using System.Net;
using System.Net.Mail;
using TracerX;

namespace Melretro.CoreServices.Helpers
{
    /// <summary>
    /// Sends e-mail over SMTP as the EmailSettings say: server, port, SSL, credentials (when a user name is
    /// set), from/reply-to, the ";" or "," separated To and CC lists, and a footer under the message.
    /// </summary>
    public class EMailHelper
    {
        private static readonly Logger LogX = Logger.GetLogger("EMailHelper");
        private readonly EmailSettings settings;

        public EMailHelper(EmailSettings settings)
        {
            this.settings = settings;
        }

        public void SendEMail(string subject, string body)
        {
            using (LogX.InfoCall("SendEMail"))
            using (var message = new MailMessage())
            {
                // When FromAddr is empty the sender falls back to UserName; if both are empty, the
                // MailAddress constructor throws before anything is sent.
                string from = string.IsNullOrEmpty(settings.FromAddr) ? settings.UserName : settings.FromAddr;
                message.From = new MailAddress(from);
                if (!string.IsNullOrEmpty(settings.ReplyToAddr))
                    message.ReplyToList.Add(settings.ReplyToAddr);
                AddAddresses(message.To, settings.ToList);
                AddAddresses(message.CC, settings.CCList);
                message.Subject = subject;
                // The footer follows after one blank line.
                message.Body = string.IsNullOrEmpty(settings.Footer) ? body : body + "\r\n\r\n" + settings.Footer;

                using (var client = new SmtpClient(settings.SmtpServerName, settings.SmtpServerPort))
                {
                    client.EnableSsl = settings.UseSSL;
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    // With no user name no credentials are set.
                    if (!string.IsNullOrEmpty(settings.UserName))
                        client.Credentials = new NetworkCredential(settings.UserName, settings.PlainTextPassword);
                    // Send throws when delivery fails, so the success line below is logged only
                    // after the server accepted the message.
                    client.Send(message);
                }
                // This logs the raw To string as configured, not the parsed addresses; the CC list
                // is not logged.
                LogX.InfoFormat("E-mail '{0}' sent to {1}", subject, settings.ToList);
            }
        }

        private static void AddAddresses(MailAddressCollection collection, string list)
        {
            if (string.IsNullOrEmpty(list))
                return;
            foreach (var address in list.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (address.Trim().Length > 0)
                    collection.Add(address.Trim());
            }
        }
    }
}

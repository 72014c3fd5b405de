using System;
using System.Net.Mail;

namespace Melretro.Newsfeed.Shared.Helpers
{
    /// <summary>
    /// E-mail address checks for the notification settings.
    /// </summary>
    public static class SmtpAddressHelper
    {
        /// <summary>
        /// True when the text is one address, bare ("a@b.com") or with a display name ("Alerts&lt;a@b.com&gt;").
        /// </summary>
        public static bool IsMailAddressValid(string address)
        {
            if (String.IsNullOrWhiteSpace(address))
                return false;
            try
            {
                var parsed = new MailAddress(address);
                int at = parsed.Address.IndexOf('@');
                return at > 0 && at < parsed.Address.Length - 1;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}

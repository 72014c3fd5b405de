using System;

namespace Melretro.Newsfeed.Core.DataModel
{
    /// <summary>
    /// The Newsfeed notification server: the SMTP server the platform sends its e-mail through.
    /// </summary>
    [Serializable]
    public class SmtpConfiguration
    {
        public string SmtpServer { get; set; }
        public int SmtpServerPort { get; set; }
        /// <summary>Seconds allowed for connecting and sending.</summary>
        public int LoginTimeout { get; set; }
        public bool RequiresAuthentication { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int RetryAttempts { get; set; }
        public string SenderName { get; set; }
        public string SenderAddress { get; set; }
    }
}

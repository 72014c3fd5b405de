/*
 * View models for a single alert: Alert holds the alert's data plus two display strings computed
 * on every read, and AlertModel pairs one Alert with the server context from BaseServerModel.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Web.Routing;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
    public class Alert
    {
        #region Properties

        public long Id { get; set; }

        [Description("Severity")]
        public AlertStatus Status { get; set; }

        public string Heading { get; set; }

        public string Message { get; set; }

        public DateTime Occurred { get; set; }

        /// <summary>
        /// Converted with Utility.ToClientLocalTime before being formatted as month, day, year and
        /// 24-hour time.
        /// </summary>
        public string OccurredParsed
        {
            get { return Utility.ToClientLocalTime(Occurred).ToString("MMM d yyyy H:mm:ss"); }
        }

        /// <summary>
        /// Compares Occurred with the current UTC time, not the client-local one, through
        /// Utility.RefreshDisplayTime.
        /// </summary>
        public string Age
        {
            get { return Utility.RefreshDisplayTime(Occurred, DateTime.UtcNow); }
        }

        public string Server { get; set; }

        public string Database { get; set; }

        public string MetricName { get; set; }

        public AlertCategory Category { get; set; }

        public string StateEventDescription { get; set; }

        public AlertStatusChange AlertStatusChange { get; set; }

        #endregion
    }

    public class AlertModel : BaseServerModel
    {
        #region Properties

        public Alert Alert { get; set; }

        #endregion
    }
}

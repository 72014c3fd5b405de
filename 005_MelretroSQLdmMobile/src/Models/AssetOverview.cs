using System;
using System.Collections.Specialized;

namespace Melretro.SQLdm.Mobile.Models
{
    public class AssetOverview
    {
        /// <summary>
        /// Every status starts at Normal and Properties starts empty, so a partly filled overview
        /// shows no unset status and Properties is non-null unless replaced.
        /// </summary>
        public AssetOverview()
        {
            // NameValueCollection keeps several values under one key and compares keys without
            // regard to case.
            Properties = new NameValueCollection();

            Status = AssetStatus.Normal;
            SessionsStatus = AssetStatus.Normal;
            QueriesStatus = AssetStatus.Normal;
            ResourcesStatus = AssetStatus.Normal;
            DatabasesStatus = AssetStatus.Normal;
            ServicesStatus = AssetStatus.Normal;
            LogsStatus = AssetStatus.Normal;
            OperationalStatus = AssetStatus.Normal;
            CustomStatus = AssetStatus.Normal;
        }

        /// <summary>
        /// Null when no refresh time is known.
        /// </summary>
        public DateTime? LastRefresh { get; set; }
        /// <summary>
        /// Overall Status for the Instance( Departmental Overview )
        /// </summary>
        public AssetStatus Status { get; set; }
        /// <summary>
        /// The three alert counts start at zero.
        /// </summary>
        public int WarningAlertCount { get; set; }
        public int CriticalAlertCount { get; set; }
        public int InformationAlertCount { get; set; }
        /// <summary>
        /// Sessions
        /// </summary>
        public AssetStatus SessionsStatus { get; set; }
        /// <summary>
        /// Queries
        /// </summary>
        public AssetStatus QueriesStatus { get; set; }

        /// <summary>
        /// Resources
        /// </summary>
        public AssetStatus ResourcesStatus { get; set; }

        /// <summary>
        /// Databases
        /// </summary>
        public AssetStatus DatabasesStatus { get; set; }

        /// <summary>
        /// Services
        /// </summary>
        public AssetStatus ServicesStatus { get; set; }

        /// <summary>
        /// Logs
        /// </summary>
        public AssetStatus LogsStatus { get; set; }

        /// <summary>
        /// Operational status for the Instance(Departmental Overview)
        /// </summary>
        public AssetStatus OperationalStatus { get; set; }
        /// <summary>
        /// Custom counts status
        /// </summary>
        public AssetStatus CustomStatus { get; set; }

        /// <summary>
        /// Properties associated with the Instance
        /// </summary>
        public NameValueCollection Properties { get; set; }
    }
}

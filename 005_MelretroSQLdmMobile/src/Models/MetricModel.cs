/*
 * Models for metric charts: MetricSample is one timed value with its status and display helpers,
 * MetricGroup names a set of metric types shown together, MetricSampleGroup holds the samples
 * under one heading, and MetricModel carries the groups with the selected metric, the interval and
 * the asset ids.
 */
using System;
using System.Collections.Generic;
using Melretro.Newsfeed.Core;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
    public class MetricSample
    {
        #region Properties

        public MetricType Type { get; set; }

        public DateTime SampleTime { get; set; }

        public double? Value { get; set; }

        public string ValueParsed
        {
            get
            {
                if (!Value.HasValue)
                    return "-";

                // Thousands separators and at most two decimals, then the unit from Utility.Unit;
                // 1234.567 becomes "1,234.57" followed by that unit.
                return string.Format("{0:#,##0.##}{1}", Value.Value, Utility.Unit(Type));
            }
        }

        public AlertStatus Status { get; set; }

        public string StatusImageUrl
        {
            get
            {
                // Only Critical and Warning get their own icon; every other status, Informational
                // included, shows the OK icon.
                var statusImage = "StatusOK16.png";
                if (Status == AlertStatus.Critical)
                {
                    statusImage = "StatusCritical16.png";
                }
                else if (Status == AlertStatus.Warning)
                {
                    statusImage = "StatusWarning16.png";
                }

                // Builds an application-relative URL from the current request, so this getter
                // needs HttpContext.Current to be set.
                return System.Web.Mvc.UrlHelper.GenerateContentUrl(string.Format("~/Images/{0}", statusImage), System.Web.HttpContext.Current.Request.RequestContext.HttpContext);
            }
        }

        #endregion
        public double? YAxisMax
        {
            get {
                // The listed types get a fixed axis maximum of 100; every other type returns null.
                switch (this.Type)
                {    
                    case MetricType.CPUSQLServer:
                    case MetricType.HitRatioBufferCache:
                    case MetricType.CPUTotal:
                    case MetricType.ProcessorTimePrivileged:
                    case MetricType.ProcessorTimeUser:
                    case MetricType.DiskBusy:
                    case MetricType.HitRatioProcedureCache:
                    {
                        return 100;
                    }
                    default:
                        { 
                            return null;
                        }
                }
            }
        }

        public string Instance { get; set; }
    }

    /// <summary>
    /// This is a container that holds metric types to be displayed in the same group
    /// </summary>
    public class MetricGroup
    {
        /// <summary>
        /// A single-type group takes its heading from the enum's description.
        /// </summary>
        public MetricGroup(MetricType type)
        {
            this.GroupHeading = Newsfeed.Core.Utilities.GetEnumDescription(type);
            this.Metrics = new List<MetricType> { type };
        }

        /// <summary>
        /// The given list is stored by reference, so later changes to it show in Metrics.
        /// </summary>
        public MetricGroup(string groupHeading, List<MetricType> types)
        {
            this.GroupHeading = groupHeading;
            this.Metrics = types;
        }

        public string GroupHeading { get; private set; }

        public List<MetricType> Metrics { get; private set; }
    }

    public class MetricSampleGroup
    {
        #region Properties

        public string GroupHeading { get; set; }

        public List<MetricSample> Samples { get; set; }

        #endregion
    }

    public class MetricModel
    {
        #region Properties

        public MetricGrouping MetricGrouping { get; set; }

        public List<MetricSampleGroup> Metrics { get; set; }

        public int ApplicationId { get; set; }

        public int AssetId { get; set; }

        public int? SelectedMetric { get; set; }

        public int Interval { get; set; }

        public bool AjaxRequested { get; set; }

        #endregion
    }
}

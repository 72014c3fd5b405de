/*
 * Describes one chart slot and the metric series it plots. Each ChartPlaceHolder carries a list of
 * MetricChartMeta, and each of those sets how one metric is drawn. Both classes are marked
 * Serializable.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
	[Serializable]
	public class ChartPlaceHolder
	{
		public string Heading { get; set; }
		public List<MetricChartMeta> Metrics { get; set; }
		/// <summary>
		/// Nullable, so a placeholder can leave its width unset.
		/// </summary>
		public int? Width { get; set; }
		public PanelChartType ChartType { get; set; }
		public Boolean RequiresInstance { get; set; }
		public string ListDataController { get; set; }
		public string ListDataAction { get; set; }
	}

    [Serializable]
    public class MetricChartMeta
    {
        /// <summary>
        /// A new series gets a gradient running from FillColorStart to FillColorEnd with step 0.0
        /// and a separate line colour. Fill stays false until it is set, so the fill colours alone
        /// do not turn filling on.
        /// </summary>
        public MetricChartMeta()
        {
            FillColorStart = "#4A73A3";
            FillColorEnd = "#AABBFF";
            GradientStep = 0.0;
            LineColor = "#1F659F";
        }

        public MetricType MetricType { get; set; }
        public Boolean Fill { get; set; }
        public string FillColorStart { get; set; }
        public string FillColorEnd { get; set; }
        public double GradientStep { get; set; }
        public string LineColor { get; set; }
    }
}

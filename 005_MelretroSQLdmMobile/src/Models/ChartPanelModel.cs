/*
 * Bundles what a server chart panel needs: a grouping, the chart placeholders to draw, disk names
 * and one database metric. It inherits the server context from BaseServerModel.
 */
using System.Collections.Generic;
using System.Web;

namespace Melretro.SQLdm.Mobile.Models
{
	public class ChartPanelModel : BaseServerModel
	{
		public ChartGrouping Grouping { get; set; }
		public List<ChartPlaceHolder> ChartPlaceHolders { get; set; }
		public List<string> Disks { get; set; }
		public DatabaseMetrics DatabaseMetric { get; set; }
	}
}

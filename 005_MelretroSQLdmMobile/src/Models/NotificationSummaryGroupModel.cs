/*
 * Names one group and lists the notification summaries that belong to it.
 */
using System.Collections.Generic;
using System.Web;

namespace Melretro.SQLdm.Mobile.Models
{
	public class NotificationSummaryGroupModel
	{
		public string Name { get; set; }
		public List<NotificationSummaryModel> NotificationSummaries { get; set; }
	}
}

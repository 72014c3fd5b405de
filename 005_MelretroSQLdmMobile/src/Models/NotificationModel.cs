/*
 * Adds named groups of notification summaries to the feed data in FeedBaseModel.
 */
using System.Collections.Generic;
using System.Web;

namespace Melretro.SQLdm.Mobile.Models
{
	public class NotificationModel : FeedBaseModel
	{
		public List<NotificationSummaryGroupModel> NotificationSummaryGroups { get; set; }
	}
}

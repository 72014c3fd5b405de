/*
 * One notification line: its text, an image and the time it was last updated.
 */
using System;
using System.Web;

namespace Melretro.SQLdm.Mobile.Models
{
	public class NotificationSummaryModel
	{
		public DateTime LastUpdate { get; set; }
		public string Text { get; set; }
		public string Image { get; set; }
	}
}

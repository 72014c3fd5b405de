/*
 * Describes one navigation link: caption, URL, image, route values and an importance image.
 */
using System.Web.Routing;

namespace Melretro.SQLdm.Mobile.Models
{
	public class NavigationItem
	{
		public string Caption { get; set; }

		public string Url { get; set; }

		public string Image { get; set; }

		public RouteValueDictionary Values { get; set; }

		public string ImportanceImage { get; set; }
	}
}

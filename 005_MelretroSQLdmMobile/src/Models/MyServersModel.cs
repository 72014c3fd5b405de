/*
 * Carries the my-servers list in two forms, as a flat sequence and as status groupings. It also
 * holds the group-by-severity toggle, a filter and search text.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
	public class MyServersModel : BaseModel
	{
		public List<AssetStatusGrouping> MyServersGrouping { get; set; }

		public IEnumerable<AssetStatusInfo> MyServers { get; set; }

		/// <summary>
		/// The Display attribute supplies the label that MVC label helpers show for this flag.
		/// </summary>
		[Display(Name = "Group by Severity")]
		public Boolean GroupBySeverity { get; set; }

		public MyServersFilter Filter { get; set; }

		public string SearchText { get; set; }
	}
}

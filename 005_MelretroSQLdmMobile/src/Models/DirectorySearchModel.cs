/*
 * Carries one directory search: an optional object type, the page number, the search text, the
 * matching objects, a More flag for further pages, and the display mode.
 */
using System.Collections.Generic;
using System.Web;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.SQLdm.Mobile.Models
{
	public class DirectorySearchModel : BaseModel
	{
		public DirectoryObjectType? DirectoryType { get; set; }
		public int Page { get; set; }
		public string SearchText { get; set; }
		public List<DirectoryModel> DirectoryObjects { get; set; }
		public bool More { get; set; }
		public DirectoryMode Mode { get; set; }
	}
}

/*
 * Pairs a list of directory objects with the follow mode they are shown under.
 */
using System.Collections.Generic;
using System.Web;
using Melretro.Newsfeed.Shared.DataModel;


namespace Melretro.SQLdm.Mobile.Models
{
	public class FollowModel
	{
		public List<IDirectoryObject> Objects { get; set; }
		public FollowMode FollowMode { get; set; }
	}
}

using System;
using System.Web;
using Melretro.Newsfeed.Core.DataModel;

namespace Melretro.SQLdm.Mobile.Models
{
	public class StoryModel : FeedBaseModel
	{
		/// <summary>
		/// Which tab is filtered for currently
		/// </summary>
		public StoryFilter StoryFilter { get; set; }

		/// <summary>
		/// If this story is bookmarked by this user
		/// </summary>
		public Boolean IsBookmarked { get; set; }
	}

	/// <summary>
	/// Holds a story id and a comment id; both are zero when not bound.
	/// </summary>
	public class StoryActionsModel
	{
		public int StoryId { get; set; }
		public int CommentId { get; set; }
	}

	/// <summary>
	/// CommentId together with PostType names the post to delete.
	/// </summary>
	public class StoryDeleteModel
	{
		public int CommentId { get; set; }
		public PostType PostType { get; set; }
	}
}

using System;
using System.Collections.Generic;
using System.Web;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.SQLdm.Mobile.Models
{
	public class FeedModel : FeedBaseModel
	{
		public FeedView FeedView { get; set; }

		/// <summary>
		/// The current filter
		/// </summary>
		public WallView FeedFilter { get; set; }

		/// <summary>
		/// What object to use in the explanation text if the wall is filtered and there are no stories
		/// </summary>
		public string ObjectName { get; set; }

		/// <summary>
		/// The Directory Object we are using
		/// </summary>
		public DirectoryModel DirectoryObject { get; set; }

		/// <summary>
		/// the current active tab (e.g. 'collaborate' or 'annotate')
		/// </summary>
		public WallActiveTab Tab { get; set; }

		/// <summary>
		/// List of driller servers
		/// </summary>
		public List<AssetStatusGrouping> AssetStatusGrouping { get; set; }
		/// <summary>
		/// Error text for AssetStatusGrouping, kept apart from the list itself.
		/// </summary>
		public string AssetStatusGroupingErrorMessage { get; set; }

        public ApplicationDashboardFilter ApplicationDashboardFilter { get; set; }
        public string ApplicationDashboardSearch { get; set; }
        public bool MoreApplicationDashboardAssets { get; set; }
        /// <summary>
        /// Page number of the application dashboard list; MoreApplicationDashboardAssets says
        /// whether a further page follows.
        /// </summary>
        public int ApplicationDashboardPageNumber { get; set; }

        /// <summary>
        /// Assets Overview Model
        /// </summary>
        public AssetOverview AssetOverview { get; set; }
        /// <summary>
        /// Error text kept apart from AssetOverview, so either can be set without the other.
        /// </summary>
        public string AssetOverviewErrorMessage { get; set; }

        /// <summary>
        /// Current view selected
        /// </summary>
        public DashBoardView View { get; set; }
	}
}

/*
 * Serves the mobile feed pages and their Ajax fragments, such as story lists, new posts,
 * application and asset dashboards, chart panels and alert refreshes, for one directory object
 * identified by id. Feed builds the full page and stores the feed type in SessionHandler. FeedAjax
 * later reads that stored type through GetNextPosts to pick which story source to page through.
 * Actions that touch an asset first check UIProcess.IsUserAuthorizedForAsset and return nothing,
 * or a permission page, when it fails. Dashboard actions catch exceptions, raise them to ELMAH and
 * put the message into the model so the partial still renders.
 */
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;
using elmahError = Elmah.ErrorSignal;
using System;
using System.Collections.Generic;
using System.Linq;
using Melretro.Newsfeed.Shared.DataModel;
using System.Threading.Tasks;
using Elmah;
using ViewType = Melretro.SQLdm.Mobile.Models.ViewType;

namespace Melretro.SQLdm.Mobile.Controllers
{
    /// <summary>
    /// Turns output caching off for every action here; ChartPanelAjax carries its own OutputCache
    /// attribute, which replaces this one for that action.
    /// </summary>
    [OutputCache(Duration = 0, NoStore = true, VaryByParam = "*")]
    public class FeedController : SecureControllerBase
    {
        /// <summary>
        /// Renders the full feed page for object id, with feed choosing between bookmarks, the
        /// general feed and the object's wall.
        /// </summary>
        public ActionResult Feed(int id, FeedView order, FeedType feed, WallView filter, WallActiveTab tab, ApplicationDashboardFilter appDashFilter, int page, string appDashSearch)
        {
            // Stored before anything else so that later Ajax calls (through GetNextPosts) and the
            // Tab choice below see the same feed type.
            SessionHandler.FeedType = feed;

            var directoryObject = UIProcess.GetDirectoryObjectEx(id);
            var name = Utility.ResolveObjectName(directoryObject);

            IDirectoryObjectEx owner = null;
            Task[] waitHandles = null;

            // The owner lookup runs on a worker task so it overlaps with the breadcrumb and model
            // setup below; owner is assigned inside the lambda and is only safe to read after the
            // wait.
            if (directoryObject.OwnerId != null)
            {
                waitHandles = new Task[] { Task.Factory.StartNew<IDirectoryObjectEx>(() => { return owner = UIProcess.GetDirectoryObjectEx(directoryObject.OwnerId.Value); }) };
            }

            var item = new NavigationItem
            {
                Url = HttpContext.Request.Url.ToString(),
                Values = Url.RequestContext.RouteData.Values
            };

            switch (feed)
            {
                case FeedType.Bookmark:
                    item.Caption = "Bookmarks";
                    break;
                case FeedType.Feed:
                    item.Caption = "Feed";
                    break;
                // Wall captions use the object's alias, cut to seven characters plus an ellipsis,
                // so "Database01" becomes "Databas..."; a seven-character alias stays whole.
                case FeedType.Wall:
                    item.Caption = name.Alias;
                    if (name.Alias.Length > 7)
                    {
                        item.Caption = name.Alias.Substring(0, 7) + "...";
                    }
                    break;
                // Any other FeedType value ends the request with an exception instead of a page
                // without a caption.
                default:
                    throw new NotImplementedException();
            }

            item = SetupBreadCrumb(item);

            var model = new FeedModel
            {
                Id = id,
                FeedView = order,
                FeedFilter = filter,
                DirectoryObject = ConvertDirectoryObject(directoryObject),
                View = DashBoardView.Charts
            };

            // Same condition as when the task was started, so waitHandles is never null here;
            // waiting must come before ConvertDirectoryObject(owner) or owner may still be null.
            if (directoryObject.OwnerId != null)
            {
                Task.WaitAll(waitHandles);
                model.DirectoryObject.Owner = ConvertDirectoryObject(owner);
            }

            if (model.DirectoryObject.DirectoryObjectType == DirectoryObjectType.Asset && !UIProcess.IsUserAuthorizedForAsset(model.DirectoryObject.ApplicationId, id))
            {
                return View("PermissionDenied");
            }

            if (model.DirectoryObject.DirectoryObjectType == DirectoryObjectType.Application)
            {
                model.ApplicationDashboardFilter = appDashFilter;
                model.ApplicationDashboardSearch = appDashSearch;
                model.ApplicationDashboardPageNumber = page;
            }

            model.BackNavigationItem = item;
            model.ObjectName = name.Alias;
            // The requested tab is kept only for a wall of a non-service object; in every other
            // case the Wall tab is forced. For example, feed=Wall with an Application and
            // tab=Dashboard keeps Dashboard, while feed=Feed gives Wall.
            model.Tab = SessionHandler.FeedType != FeedType.Wall || model.DirectoryObject.DirectoryObjectType == DirectoryObjectType.Service ? WallActiveTab.Wall : tab;

            return View(model);
        }

        // Ajax
        public PartialViewResult FeedAjax(int id, FeedView order, WallView filter = WallView.Everyone, int? lastId = null)
        {
            DirectoryModel directoryModel = ConvertDirectoryObject(UIProcess.GetDirectoryObjectEx(id));

            if (directoryModel.DirectoryObjectType == DirectoryObjectType.Asset && !UIProcess.IsUserAuthorizedForAsset(directoryModel.ApplicationId, id))
            {
                return null;
            }

            // Sets the tab route value to Wall before UpdateBreadCrumb runs.
            Url.RequestContext.RouteData.Values["tab"] = WallActiveTab.Wall;

            UpdateBreadCrumb("Feed", actionName: "Feed");

            // Flags the request so the _FeedStories partial can see that a post-status script is
            // wanted.
            HttpContext.Items["PostStatusScript"] = true;
            return PartialView("_FeedStories", GetNextPosts(id, order, filter, lastId));
        }

        /// <summary>
        /// Request validation is off so a post may contain markup; the text goes through
        /// Utility.Sanitize before UIProcess.AddPost stores it.
        /// </summary>
        [ValidateInput(false)]
        public PartialViewResult PostAjax(int id, string post)
        {
            DirectoryModel directoryModel = ConvertDirectoryObject(UIProcess.GetDirectoryObjectEx(id));

            if (directoryModel.DirectoryObjectType == DirectoryObjectType.Asset && !UIProcess.IsUserAuthorizedForAsset(directoryModel.ApplicationId, id))
            {
                return null;
            }

            Story story = UIProcess.AddPost(id, Utility.Sanitize(post));

            // Renders only the newly created story, so MoreFeed is false.
            return PartialView("_FeedStories", new FeedModel
            {
                Stories = new List<PostModel> { ConvertStory(story, ViewType.FeedView) },
                MoreFeed = false
            });
        }

        /// <summary>
        /// Returns one page of asset status groupings for an application dashboard, with paging,
        /// filter and search echoed back into the model.
        /// </summary>
        public PartialViewResult AppDashboardAjax(int id, ApplicationDashboardFilter appDashFilter, int page, string appDashSearch)
        {
            Url.RequestContext.RouteData.Values["tab"] = WallActiveTab.Dashboard;

            UpdateBreadCrumb("Feed", actionName: "Feed");

            bool more = false;
            FeedModel model = new FeedModel();
            try
            {
                model.AssetStatusGrouping = GetNextAssetStatusInfo(id, appDashFilter, appDashSearch, page, out more);
            }
            catch (Exception ex)
            {
                ErrorSignal.FromCurrentContext().Raise(ex);
                // Only one level of InnerException is unwrapped for the message shown to the user;
                // the full exception has already gone to ELMAH.
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                model.AssetStatusGroupingErrorMessage = ex.Message;
            }
            model.MoreApplicationDashboardAssets = more;
            model.ApplicationDashboardPageNumber = page;
            model.ApplicationDashboardSearch = appDashSearch;

            return PartialView("_DashboardApplicationItems", model);
        }

        /// <summary>
        /// The name arrives as Base64-encoded UTF-8, so "U1FMMDE=" decodes to "SQL01" before the
        /// lookup; input that is not valid Base64 makes Convert.FromBase64String throw.
        /// </summary>
        public JsonResult GetAssetIdAjax(string name)
        {
            name = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(name));
            return Json(UIProcess.GetDirectoryObjectId(name), JsonRequestBehavior.AllowGet);
        }

        public PartialViewResult AssetDashboardAjax(int appId, int assetId)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return null;
            }

            Url.RequestContext.RouteData.Values["tab"] = WallActiveTab.Dashboard;

            // appId and assetId are removed from the route values so they are not present when
            // UpdateBreadCrumb runs.
            Url.RequestContext.RouteData.Values.Remove("appId");
            Url.RequestContext.RouteData.Values.Remove("assetId");

            UpdateBreadCrumb("Feed", actionName: "Feed");
            FeedModel model = new FeedModel();
            try
            {
                // Start Background Task to Pull Metrics Samples for Cache Updates
                Task.Factory.StartNew(() => {
                    try {
                        UIProcess.GetAssetMetricSamples(appId, assetId, HttpContext.Cache, Properties.Settings.Default.AssetMetricDefaultIntervalMinutes);
                    }
                    catch
                    {
                    }
                });

                model.AssetOverview = UIProcess.GetAssetOverview(appId, assetId);
                // Only ApplicationId and Id are filled in, which is all the asset partial gets for
                // the object beyond its name.
                model.DirectoryObject = new DirectoryModel() { ApplicationId = appId, Id = assetId };

                // Get Object Name
                IDirectoryObjectEx obj = UIProcess.GetDirectoryObjectEx(assetId);

                model.ObjectName = Utility.ResolveObjectName(obj).Alias;
            }
            catch (Exception ex)
            {
                ErrorSignal.FromCurrentContext().Raise(ex);
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                model.AssetOverviewErrorMessage = ex.Message;
            }

            return PartialView("_DashboardAssetInfo", model);
        }

        /// <summary>
        /// Returns a plain status message instead of a view. Only UIProcessException is caught and
        /// turned into an error message; other exceptions propagate.
        /// </summary>
        public string RefreshAlertsAjax(int appId, int assetId)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return null;
            }
            try
            {
                UIProcess.RefreshAlerts(appId, assetId);
                return "Alerts are being refreshed. This process may take some time. Check the alert status by refreshing this view.";
            }
            catch(UIProcessException ex)
            {
                elmahError.FromCurrentContext().Raise(ex);
                return string.Format("Error processing the Refresh Alerts command.\n{0}", ex.Message);
            }
        }

        /// <summary>
        /// Cached for ten seconds per application, asset and grouping, and per browser session
        /// (its cookies), since what may be shown depends on the user.
        /// </summary>
        [OutputCache(Duration = 10, VaryByParam = "appId;assetId;grouping", VaryByHeader = "Cookie")]
        public PartialViewResult ChartPanelAjax(int appId, int assetId, ChartGrouping grouping)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return null;
            }

            return PartialView("_ChartPanel", new ChartPanelModel
            {
                ApplicationId = appId,
                AssetId = assetId,
                Grouping = grouping,
                ChartPlaceHolders = Utility.ChartPanels(appId, assetId)[grouping],
                Disks = UIProcess.GetAssetDiskDrives(appId, assetId)
            });
        }

        /// <summary>
        /// Fetches one page of stories for id after lastPostId, converts them to PostModel and
        /// reports whether more exist.
        /// </summary>
        private FeedModel GetNextPosts(int id, FeedView feedOrder, WallView feedFilter, int? lastPostId)
        {
            SessionHandler.FeedOrder = feedOrder;

            List<PostModel> stories = new List<PostModel>();
            bool morePosts = false;

            List<Story> feedStories = null;

            // Later assignments win: most recent news is the default, Bookmark or Wall feed types
            // replace it, and TopNews order replaces all, so a wall viewed as TopNews uses
            // GetTopNews.
            UIProcess.GetStoriesFunc selected = UIProcess.GetMostRecentNewsNext;

            if (SessionHandler.FeedType == FeedType.Bookmark) { selected = UIProcess.GetBookmarkedStories; }
            if (SessionHandler.FeedType == FeedType.Wall) { selected = UIProcess.GetWall; }
            if (feedOrder == FeedView.TopNews) { selected = UIProcess.GetTopNews; }

            feedStories = UIProcess.GetStories(id, feedOrder, feedFilter, lastPostId, selected, out morePosts);

            // A null story list is treated as an empty page.
            if (feedStories != null)
            {
                stories.AddRange(feedStories.Select(story => ConvertStory(story, ViewType.FeedView)));
            }

            return new FeedModel
            {
                Id = id,
                Stories = stories,
                MoreFeed = morePosts,
                FeedView = feedOrder,
                FeedFilter = feedFilter
            };
        }

        /// <summary>
        /// Passes the paging call through to UIProcess, copying its more flag into the out
        /// parameter.
        /// </summary>
        private static List<AssetStatusGrouping> GetNextAssetStatusInfo(int id, ApplicationDashboardFilter appDashFilter, string appDashSearch, int page, out bool more)
        {
            bool moreAssets = false;

            List<AssetStatusGrouping> assetStatusGrouping = UIProcess.GetNextAssetStatusInfo(id, appDashFilter, appDashSearch, page, out moreAssets);

            more = moreAssets;
            return assetStatusGrouping;
        }
    }
}

/*
 * Drives the directory screens: browsing or searching directory objects page by page, listing
 * chosen objects by id, showing the user's servers flat or grouped by status, and following
 * servers or users. Full-page actions build a NavigationItem from the current URL and route values
 * and pass it through SetupBreadCrumb. The matching Ajax actions call UpdateBreadCrumb instead and
 * return partial views built by the same private helpers, SearchDirectory and GetMyServers.
 * Directory results go through ConvertDirectoryObject before they reach a model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Elmah;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;

namespace Melretro.SQLdm.Mobile.Controllers
{
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class DirectoryController : SecureControllerBase
    {
        [ValidateInput(false)]
        public ActionResult Index(DirectoryObjectType? type, int page, DirectoryMode mode, string searchtext)
        {
            var nav = new NavigationItem();

            // Only DirectoryMode.Browse is labelled Directory, and every other mode gets the Add a
            // Favorite caption.
            nav.Caption = mode == DirectoryMode.Browse ? "Directory" : "Add a Favorite";
            // The breadcrumb entry records this page's full request URL, query string included,
            // together with its route values.
            nav.Url = HttpContext.Request.Url.ToString();
            nav.Values = Url.RequestContext.RouteData.Values;

            // SetupBreadCrumb returns the item to use, and that item replaces nav before it is
            // attached to the model.
            nav = SetupBreadCrumb(nav);

            var model = SearchDirectory(type, page, mode, searchtext);
            model.BackNavigationItem = nav;
            model.Mode = mode;
            return View(model);
        }

        [ValidateInput(false)]
        public PartialViewResult FilterAjax(DirectoryObjectType? type, int page, DirectoryMode mode, string searchtext)
        {
            UpdateBreadCrumb("Index", "Directory");
            var model = SearchDirectory(type, page, mode, searchtext);
            // Mode is set here because SearchDirectory does not fill it, and BackNavigationItem
            // stays unset on this Ajax path.
            model.Mode = mode;
            return PartialView("_DirectoryItems", model);
        }

        public ActionResult List(int[] id)
        {

            var nav = new NavigationItem();

            nav.Caption = "List";
            nav.Url = HttpContext.Request.Url.ToString();
            nav.Values = Url.RequestContext.RouteData.Values;

            nav = SetupBreadCrumb(nav);

            // More is false because all requested ids come back in one list with no paging.
            return View(new DirectorySearchModel
            {
                Mode = DirectoryMode.Browse,
                DirectoryObjects = UIProcess.GetDirectoryObjects(id).Select(d => ConvertDirectoryObject(d)).ToList(),
                BackNavigationItem = nav,
                More = false
            });

        }

        [ValidateInput(false)]
        public ActionResult MyServers(MyServersFilter filter, bool group, string searchtext)
        {
            var nav = new NavigationItem();

            nav.Caption = "My Servers";
            nav.Url = HttpContext.Request.Url.ToString();
            nav.Values = Url.RequestContext.RouteData.Values;

            nav = SetupBreadCrumb(nav);

            var model = GetMyServers(filter, group, searchtext);
            model.BackNavigationItem = nav;
            return View(model);
        }

        [ValidateInput(false)]
        public PartialViewResult MyServersAjax(MyServersFilter filter, bool group, string searchtext)
        {
            // This runs before UpdateBreadCrumb and blanks whitespace-only text in the route
            // values, while the original searchtext argument is still passed to GetMyServers.
            if (String.IsNullOrWhiteSpace(searchtext))
            {
                Url.RequestContext.RouteData.Values["searchtext"] = "";  // Clear out the search text
            }

            UpdateBreadCrumb("MyServers", "Directory");
            var model = GetMyServers(filter, group, searchtext);

            // The group flag picks both the partial view and the model property handed to it,
            // because GetMyServers fills only the property that matches the flag.
            if (group)
                return PartialView("_MyServerGroups", model.MyServersGrouping);

            return PartialView("_MyServerNonGroups", model.MyServers);
        }
        
        public ActionResult FollowServers()
        {
            // Both follow actions render the shared Follow view, and FollowMode tells it which
            // kind of object is listed.
            var model = new FollowModel()
                            {
                                //Only following instances
                                Objects = UIProcess.GetDirectory(DirectoryObjectType.Instance),                                
                                FollowMode = FollowMode.Servers
                            };
            return View("Follow", model);
        }

        public ActionResult FollowUsers()
        {
            var model = new FollowModel()
                            {
                                Objects = UIProcess.GetDirectory(DirectoryObjectType.User).Where(d=> d.Id != SessionHandler.CurrentUserId).ToList(), //Remove self                                
                                FollowMode = FollowMode.Users
                            };
            return View("Follow", model);
        }

        /// <summary>
        /// When AddFollowing throws, the exception is reported through Elmah's ErrorSignal and the
        /// plain string false is returned. Success returns an empty string, so the calling script
        /// can tell the two cases apart by the response body.
        /// </summary>
        public MvcHtmlString FollowAjax(int [] id)
        {
            try
            {
                UIProcess.AddFollowing(id);
            }
            catch (Exception ex)
            {
                ErrorSignal.FromCurrentContext().Raise(ex);
                return new MvcHtmlString("false");
            }

            return new MvcHtmlString(String.Empty);

        }

        private static DirectorySearchModel SearchDirectory(DirectoryObjectType? type, int page, DirectoryMode mode, string searchText)
        {
            bool additionalItems;
            // additionalItems comes back from the directory lookup and becomes More, which tells
            // the view whether another page exists.
            var directoryObjects = UIProcess.GetDirectory(mode, type, searchText, page, out additionalItems);

            return new DirectorySearchModel
                       {
                           DirectoryType = type,
                           Page = page,
                           SearchText = searchText,
                           DirectoryObjects =
                               directoryObjects.Select(d => ConvertDirectoryObject(d)).ToList(),
                           More = additionalItems
                       };
        }

        static MyServersModel GetMyServers(MyServersFilter filter, bool group, string searchText)
        {
            var model = new MyServersModel()
                            {
                                GroupBySeverity = group,
                                Filter = filter,
                                SearchText = searchText
                            };

            // Only one of MyServers and MyServersGrouping is filled, depending on group, and the
            // other keeps its default value.
            if (!group)
            {
                model.MyServers = UIProcess.GetMyServersList(filter, searchText).OrderBy(a=>a.Alias);
            }
            else
            {
                // Sorting before grouping fixes the order: statuses descending, with aliases
                // ascending inside each group. For servers A with status 1, B with status 2 and C
                // with status 2, the result is a status-2 group holding B then C, followed by a
                // status-1 group holding A.
                model.MyServersGrouping =
                        UIProcess.GetMyServersList(filter, searchText)
                        .OrderByDescending(a => a.GroupingStatus).ThenBy(a => a.Alias)
                        .GroupBy(a => a.GroupingStatus)
                        .Select(a => new AssetStatusGrouping { Status = a.Key, AssetStatusInfos = a.ToList() })
                        .ToList();
            }
            return model;
        }
    }
}

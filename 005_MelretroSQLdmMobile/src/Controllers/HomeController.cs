/*
 * Serves the mobile home screen, an About page and two fixed sample outputs. Index resets the
 * session's breadcrumb trail to a single Home entry and renders the tiles built by
 * GetMainMenuItems. GetMainMenuItems joins eight fixed tiles with one tile per qualifying
 * favorite, taking status images from the My Servers list. About gathers the assembly version, the
 * news service endpoint and admin contact details into an AboutModel. The class attribute gives
 * every action's response a zero cache duration and no-store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;
using Melretro.SQLdm.Mobile.Properties;

namespace Melretro.SQLdm.Mobile.Controllers
{
    [OutputCache(VaryByParam="*", Duration=0, NoStore=true)]
    public class HomeController : ControllerBase
    {
        [SQLdmMobileAuthorize]
        public ActionResult Index()
        {
            // Clearing before the push leaves Home as the only breadcrumb, so reaching the home
            // page always starts a fresh trail.
            SessionHandler.BreadCrumbs.Clear();

            SessionHandler.BreadCrumbs.Push(new NavigationItem {Caption = "Home", Url = Url.Action("Index", "Home"), Values = Url.RequestContext.RouteData.Values});

            return View(GetMainMenuItems());
        }

        private List<NavigationItem> GetMainMenuItems()
        {
            var myServersStatus = UIProcess.GetMyServersStatus();

            // The status text goes into the file name and Normal is then swapped for OK, so Normal
            // gives ~/Images/StatusOK32.png and any other value X gives StatusX32.png. The three
            // Feed links differ only in feed (0 Newsfeed, 2 Profile, 1 Bookmarks) and all use the
            // current user's id.
            var navItems = new List<NavigationItem>
            {
                new NavigationItem {Caption = "My Servers" , Image = "~/Images/MyServers_128.png", ImportanceImage = myServersStatus == null ? null : string.Format("~/Images/Status{0}32.png", myServersStatus).Replace("Normal", "OK"), Url = Url.Action("MyServers", "Directory", new {filter = 0, group = false})},
                new NavigationItem {Caption = "Newsfeed" , Image = "~/Images/NewsFeed2_128.png", Url = Url.Action("Feed", "Feed", new {id = SessionHandler.CurrentUserId, order = 1, feed = 0, page = 0})},
                new NavigationItem {Caption = "Notifications" , Image = "~/Images/Notifications2_128.png", Url = Url.Action("Index", "Notification")},
                new NavigationItem {Caption = "Run Query" , Image = "~/Images/RunQuery128.png", Url = Url.Action("Index", "RunQuery")},
                new NavigationItem {Caption = "Profile" , Image = "~/Images/Profile_128.png", Url = Url.Action("Feed", "Feed", new {id = SessionHandler.CurrentUserId, order = 1, feed = 2, page = 0})},
                new NavigationItem {Caption = "Bookmarks" , Image = "~/Images/Bookmarks_128.png", Url = Url.Action("Feed", "Feed", new {id = SessionHandler.CurrentUserId, order = 1, feed = 1, page = 0})},
                new NavigationItem {Caption = "Directory" , Image = "~/Images/Directory_128.png", Url = Url.Action("Index", "Directory", new {type = -1, page = 0, mode = 1})},
                new NavigationItem {Caption = "Help" , Image = "~/Images/Help_128.png", Url="#"},
            };

            var myServers = UIProcess.GetMyServersList(MyServersFilter.All, null);
            // A favorite qualifies if it is a tag or an application, or if its ObjectId is one of
            // the user's asset ids; other favorites get no tile. Tiles are appended after the
            // fixed ones, in the order GetFavorites returns them.
            UIProcess.GetFavorites(SessionHandler.CurrentUserId).Where(f => Utility.ConvertObjectType(f) == DirectoryObjectType.Tag || Utility.ConvertObjectType(f) == DirectoryObjectType.Application || UIProcess.GetUserAssets().Select(a => a.AssetId).Contains(f.ObjectId)).ToList().ForEach(l =>
                {
                    // When no listed server has this AssetId, SingleOrDefault gives the default
                    // value, and no status image is set when that is null. Two servers sharing the
                    // AssetId would make it throw.
                    var status = myServers.Where(s => s.AssetId == l.ObjectId).Select(s => s.Status).SingleOrDefault();
                    navItems.Add(new NavigationItem
                                     {
                                         Caption = l.ObjectAlias,
                                         Image = string.Format("~/images.ashx?img={0}", l.ObjectImageId),
                                         ImportanceImage = status == null ? null : string.Format("~/Images/Status{0}32.png", status).Replace("Normal", "OK"),
                                         Url = Url.Action("Feed", "Feed", new {id = l.ObjectId, order = 1, feed = 2, page = 0})
                                     });
                });

            return navItems;
        }

        [SQLdmMobileAuthorize]
        public ActionResult Swipe()
        {
            return View();
        }

        public ActionResult About()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // A null result counts as no connection to the service: ServiceConnected is false and
            // all three admin fields stay null.
            var adminInfo = UIProcess.GetPulseAdminInfo();

            var model = new AboutModel
                            {
                                AdminEmail = adminInfo != null ? adminInfo.Email : null,
                                AdminName = adminInfo != null ? adminInfo.Name : null,
                                AdminPhone = adminInfo != null ? adminInfo.Phone : null,
                                Version = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build),
                                Endpoint = Settings.Default.NewsServiceEndpoint,
                                ServiceConnected = adminInfo != null,
                                BackNavigationItem = SetupBreadCrumb(new NavigationItem { Caption = "About", Url = HttpContext.Request.Url.ToString() })
                            };

            return View(model);
        }

        public ActionResult NotSupported()
        {
            return View();
        }

        [SQLdmMobileAuthorize]
        public ActionResult GetStringList()
        {
            var data = new List<string>
                           {
                               "string1",
                               "string2",
                               "string3",
                               "string4"
                           };

            return View(data);
        }

        /// <summary>
        /// Json(data) uses the default request behaviour, which refuses GET, so this action answers
        /// POST requests only.
        /// </summary>
        [SQLdmMobileAuthorize]
        public JsonResult GetJsonData()
        {
            var data = new List<string>
                                {
                                    "string A:string A",
                                    "string B:string B",
                                    "string C:string C",
                                    "string D:string D"
                                };

            return Json(data);
        }
    }
}

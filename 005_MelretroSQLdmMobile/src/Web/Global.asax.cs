/*
 * Configures the MVC application at start-up and applies per-request session and identity
 * handling. Application_Start registers areas, the ELMAH-aware error filter, the route table and
 * the view engines, then starts the My Servers refresh. On each request that has a session, the
 * principal stored in the session becomes the request's user; an authenticated user without one is
 * sent to the login page. When the failing request was handled by MVC, Application_Error replaces
 * the response with the shared Error view, rendered through the Home controller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Melretro.SQLdm.Mobile.Controllers;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;
using Microsoft.Web.Mvc;

namespace Web
{
    public class MvcApplication : HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            // The project's own HandleErrorAttribute, which runs MVC's handling and then reports
            // handled exceptions to ELMAH, applies to every controller action.
            filters.Add(new Melretro.SQLdm.Mobile.Helpers.HandleErrorAttribute());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd and .ashx handlers, such as the images.ashx used for tile images,
            // bypass MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.IgnoreRoute("{resource}.ashx/{*pathInfo}");

            // Routes are tried in the order they are added and the first one whose pattern and
            // defaults fit wins, so a URL is served by the earliest matching entry below, not the
            // most specific one.
            routes.MapRoute("GetDatabasesAjax", "RunQuery/GetDatabasesAjax/{appId}/{assetId}", new { controller = "RunQuery", action = "GetDatabasesAjax" });
            routes.MapRoute("GetQueryTextAjax", "RunQuery/GetQueryTextAjax/{appId}/{templateId}", new { controller = "RunQuery", action = "GetQueryTextAjax" });
            routes.MapRoute("GetQueryResultSetAjax", "RunQuery/GetQueryResultSetAjax/{index}", new { controller = "RunQuery", action = "GetQueryResultSetAjax" });
            routes.MapRoute("SaveQueryTemplateAjax", "RunQuery/SaveQueryTemplateAjax/{appId}/{templateId}", new { controller = "RunQuery", action = "SaveQueryTemplateAjax" });
            routes.MapRoute("SaveQueryTemplateAsAjax", "RunQuery/SaveQueryTemplateAsAjax", new { controller = "RunQuery", action = "SaveQueryTemplateAsAjax" });
            routes.MapRoute("DeleteQueryTemplateAjax", "RunQuery/DeleteQueryTemplateAjax/{appId}/{templateId}", new { controller = "RunQuery", action = "DeleteQueryTemplateAjax" });

            // Without a template the URL ends at rowCount, e.g. RunQuery/3/12/master/100 gives
            // appId 3, assetId 12, databaseName master and rowCount 100; a templateId may follow
            // as one more segment.
            routes.MapRoute("RunQuery", "RunQuery/{appId}/{assetId}/{databaseName}/{rowCount}/{templateId}", new { controller = "RunQuery", action = "Index", templateId = UrlParameter.Optional});

            routes.MapRoute("DatabasesItem", "Databases/Item/{appId}/{assetId}/{state}/{dbName}", new { controller = "Databases", action = "Item" });
            routes.MapRoute("DatabasesListAjax", "Databases/ListAjax/{appId}/{assetId}/{page}/{searchText}", new { controller = "Databases", action = "ListAjax", searchText = UrlParameter.Optional });
            // Added after the literal ListAjax and Item routes: Databases/ListAjax/1/2/0 would
            // also fit this pattern, read as appId ListAjax, but is taken by DatabasesListAjax
            // first.
            routes.MapRoute("DatabasesList", "Databases/{appId}/{assetId}/{page}/{searchText}", new { controller = "Databases", action = "List", searchText = UrlParameter.Optional });

            routes.MapRoute("SessionsOverview", "Sessions/Overview", new{controller = "Sessions", action = "Overview"});
            routes.MapRoute("SessionsListAjax", "Sessions/ListAjax/{appId}/{assetId}/{type}/{page}/{searchText}", new { controller = "Sessions", action = "ListAjax", searchText = UrlParameter.Optional });
            routes.MapRoute("SessionsList", "Sessions/List/{appId}/{assetId}/{type}/{page}/{searchText}", new { controller = "Sessions", action = "List", searchText = UrlParameter.Optional });
            routes.MapRoute("SessionsKillAjax", "Sessions/KillAjax/{appId}/{assetId}/{spid}", new { controller = "Sessions", action = "KillAjax" });
            routes.MapRoute("SessionsItem", "Sessions/Item/{appId}/{assetId}/{type}/{spid}", new { controller = "Sessions", action = "Item" });

            // Added after the literal Sessions routes: Sessions/List/1/2/3/0 would also fit here
            // with appId List. The Ajax variant uses the separate SessionsAjax prefix.
            routes.MapRoute("SessionsIndex", "Sessions/{appId}/{assetId}/{tab}/{grouping}/{interval}/{selectedMetric}", new { controller = "Sessions", action = "Index", selectedMetric = UrlParameter.Optional });
            routes.MapRoute("SessionsIndexAjax", "SessionsAjax/{appId}/{assetId}/{tab}/{grouping}/{interval}/{selectedMetric}", new { controller = "Sessions", action = "IndexAjax", selectedMetric = UrlParameter.Optional });

            routes.MapRoute("Services", "Services/Services/{appId}/{assetId}/{tab}/{alertStatus}/{jobStatus}/{page}/{searchText}", new { controller = "Services", action = "Services", searchText = UrlParameter.Optional });
            routes.MapRoute("ServicesAjax", "Services/ServicesAjax/{appId}/{assetId}/{tab}/{alertStatus}/{jobStatus}/{page}/{searchText}", new { controller = "Services", action = "ServicesAjax", searchText = UrlParameter.Optional });
            routes.MapRoute("AgentCommandAjax", "Services/AgentCommandAjax/{appId}/{assetId}/{command}", new { controller = "Services", action = "AgentCommandAjax" });
            routes.MapRoute("FilterJobsAjax", "Services/FilterJobsAjax/{appId}/{assetId}/{jobStatus}/{page}/{searchText}", new { controller = "Services", action = "FilterJobsAjax", searchText = UrlParameter.Optional });
            routes.MapRoute("ServicesAgentJob", "Services/JobItem/{appId}/{assetId}/{jobId}", new { controller = "Services", action = "JobItem" });
            routes.MapRoute("AgentJobCommandAjax", "Services/AgentJobCommandAjax/{appId}/{assetId}/{jobName}", new { controller = "Services", action = "AgentJobCommandAjax" });

            routes.MapRoute("AssetMetricView", "Asset/MetricViewAjax/{appId}/{assetId}/{grouping}/{interval}", new { controller = "Asset", action = "MetricViewAjax" });
            routes.MapRoute("PanelDatabaseList", "Asset/PanelDatabaseListAjax/{appId}/{assetId}/{metric}", new { controller = "Asset", action = "PanelDatabaseListAjax" });
            routes.MapRoute("PanelSampling", "Asset/PanelSampling/{appId}/{assetId}/{chartGrouping}/{placeHolderIndex}/{instance}", new { controller = "Asset", action = "PanelSampling", instance = UrlParameter.Optional });
            // Interval defaults to 0, so Asset/Sampling/1/2/5 is accepted with interval 0.
            routes.MapRoute("AssetSampling", "Asset/Sampling/{appId}/{assetId}/{grouping}/{interval}", new { controller = "Asset", action = "Sampling", interval = 0 });
            routes.MapRoute("AssetAlert", "Asset/Alert/{appId}/{assetId}/{alertId}", new { controller = "Asset", action = "Alert" });
            routes.MapRoute("AssetAlerts", "Asset/Alerts/{appId}/{assetId}/{category}/{status}", new { controller = "Asset", action = "Alerts", status = UrlParameter.Optional});
            routes.MapRoute("AssetAlertsAjax", "Asset/AlertsAjax/{appId}/{assetId}/{category}/{status}", new { controller = "Asset", action = "AlertsAjax", status = UrlParameter.Optional});
            routes.MapRoute("AssetRefreshAlertsAjax", "Feed/RefreshAlertsAjax/{appId}/{assetId}", new { controller = "Feed", action = "RefreshAlertsAjax" });
            routes.MapRoute("ChartPanelAjax", "Feed/ChartPanelAjax/{appId}/{assetId}/{grouping}", new { controller = "Feed", action = "ChartPanelAjax" });
            routes.MapRoute("AssetDashboardAjax", "Feed/AssetDashboardAjax/{appId}/{assetId}", new { controller = "Feed", action = "AssetDashboardAjax"});

            // Takes Asset URLs that none of the routes above claimed, e.g. Asset/1/2/3/4 gives
            // appId 1, assetId 2, grouping 3 and interval 4.
            routes.MapRoute("AssetResources", "Asset/{appId}/{assetId}/{grouping}/{interval}/{selectedMetric}", new { controller = "Asset", action = "Resources", selectedMetric = UrlParameter.Optional });

            // Only the filter segment is required here; Home's My Servers tile supplies filter 0
            // and group false.
            routes.MapRoute("MyServersAjax", "Directory/MyServersAjax/{filter}/{group}/{searchtext}", new { controller = "Directory", action = "MyServersAjax", group = UrlParameter.Optional, searchtext = UrlParameter.Optional});
            routes.MapRoute("MyServers", "Directory/MyServers/{filter}/{group}/{searchtext}", new { controller = "Directory", action = "MyServers", group = UrlParameter.Optional, searchtext = UrlParameter.Optional});
            // The action comes from the URL and defaults to Index; Home's Directory tile supplies
            // type -1, page 0 and mode 1.
            routes.MapRoute("Directory", "Directory/{action}/{type}/{page}/{mode}/{searchtext}", new { controller = "Directory", action = "Index", mode = UrlParameter.Optional, searchtext = UrlParameter.Optional });

            routes.MapRoute("StoryDelete", "Story/Delete/{id}/{type}", new { controller = "Story", action = "Delete" });
            // Story/Delete/5/2 would also fit here with action Delete, so StoryDelete must stay
            // above. The filter segment has no default and must be present.
            routes.MapRoute("Story", "Story/{action}/{id}/{filter}/{lastId}", new { controller = "Story", action = "Story", lastId = UrlParameter.Optional});

            routes.MapRoute("AppDashboardAjax", "Feed/AppDashboardAjax/{id}/{appDashFilter}/{page}/{appDashSearch}", new { controller = "Feed", action = "AppDashboardAjax", appDashFilter = string.Empty});
            // A default applies only when every later segment also has one. Since {feed} has
            // none, it must still appear in the URL.
            routes.MapRoute("Feed", "Feed/Feed/{id}/{order}/{feed}/{filter}/{tab}/{appDashFilter}/{page}/{appDashSearch}", new { controller = "Feed", action = "Feed", filter = WallView.Everyone, tab = WallActiveTab.Dashboard, appDashFilter = ApplicationDashboardFilter.Status, page = 1, appDashSearch = string.Empty });
            routes.MapRoute("GetAssetIdAjax", "Feed/GetAssetIdAjax/{name}", new { controller = "Feed", action = "GetAssetIdAjax" });
            // Filter defaults to WallView.Everyone, so Feed/FeedAjax/7/1 is enough; a lastId may
            // follow.
            routes.MapRoute("FeedAjax", "Feed/FeedAjax/{id}/{order}/{filter}/{lastId}", new { controller = "Feed", action = "FeedAjax", filter = WallView.Everyone, lastId = UrlParameter.Optional });
            routes.MapRoute("FeedPost", "Feed/PostAjax/{id}", new { controller = "Feed", action = "PostAjax"});

            // Default comes last, so it only receives URLs no earlier route matched; an empty path
            // resolves to Home/Index.
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        public static void RegisterViewEngines(ViewEngineCollection viewEngines)
        {
            // Removing the built-in engines leaves Razor as the only view technology.
            viewEngines.Clear();

            viewEngines.Add(new RazorViewEngine());

            // Inserted at index 0 so it is asked first. Its ContextCondition makes it take part
            // only when the session reports a large form factor; otherwise view lookups fall
            // through to the plain RazorViewEngine.
            viewEngines.Insert(0, new MobileCapableRazorViewEngine("Large") { ContextCondition = ctx => SessionHandler.IsLargeFormFactor });
        }

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();

            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
            RegisterViewEngines(ViewEngines.Engines);

            // Runs once per application start, after filters, routes and view engines are in
            // place, and receives the current HttpContext's ApplicationInstance.
            UIProcess.MyServersRefreshProcess(HttpContext.Current.ApplicationInstance);
        }

        protected void Application_AcquireRequestState(object sender, EventArgs e)
        {
            // The session is not available at every pipeline stage; without it nothing is done for
            // the request.
            if (HttpContext.Current.Session != null)
            {
                // Called on every request that has a session, before the principal is read from
                // it.
                SessionHandler.CreateSessionInfo();

                if (Request.IsAuthenticated)
                {
                    var cp = SessionHandler.CurrentPrincipal;
                    if (cp != null)
                    {
                        // Both the thread and the HttpContext get the session's principal, so code
                        // reading either sees the same identity.
                        Thread.CurrentPrincipal = cp;
                        HttpContext.Current.User = cp;
                    }
                    else
                    {
                        // The request's authenticated user is stored in the session first. The
                        // browser is then sent to login with the current path and query encoded as
                        // returnUrl: /Feed/Feed/5/1/0 becomes
                        // returnUrl=%2fFeed%2fFeed%2f5%2f1%2f0.
                        SessionHandler.CurrentPrincipal = HttpContext.Current.User;
                        Response.Redirect(string.Format("~/Account/Login/?returnUrl={0}", HttpUtility.UrlEncode(HttpContext.Current.Request.Url.PathAndQuery)));
                    }
                }
            }
        }

        protected void Application_OnPostAuthenticateRequest(object sender, EventArgs e)
        {
            // Runs the same logic at the post-authenticate stage; the session check at its top
            // decides whether it does anything there.
            Application_AcquireRequestState(sender, e);
        }

        protected void Application_Error()
        {
            // Retrieve the current context so we can access the Request and Response
            var context = HttpContext.Current;

            // Pass the error to our view
            var view = new KeyValuePair<string, object>("Error", context.Server.GetLastError());
            
            // Drops any output written before the error, so only the error response is sent.
            context.Response.Clear();

            // The response keeps the error's status: an HttpException's own code (404 for a
            // controller or file that does not exist), any other error 500.
            var httpException = context.Server.GetLastError() as HttpException;
            context.Response.StatusCode = httpException != null ? httpException.GetHttpCode() : 500;

            // With no MVC handler (none, or another handler such as images.ashx or a static file),
            // nothing is rendered. The error is still cleared and the response stays empty.
            if (context.CurrentHandler is MvcHandler)
            {
                // Create a view result which puts our view data onto our \Views\Shared\Error.cshtml view
                var viewResult = new ViewResult { ViewName = "Error" };
                viewResult.ViewData.Add(view);
                // Instantiate a new ControllerContext which we will need to use when rendering the view result.
                // The Home controller renders it: the request's own controller may be one that does not exist.
                var factory = ControllerBuilder.Current.GetControllerFactory();
                var controller = factory.CreateController(((MvcHandler)context.CurrentHandler).RequestContext, "Home");
                // CreateController returns an IController; the cast assumes the Home controller
                // derives from the project's ControllerBase, as HomeController does.
                var controllerContext = new ControllerContext(((MvcHandler)context.CurrentHandler).RequestContext, (Melretro.SQLdm.Mobile.Controllers.ControllerBase)controller);
                viewResult.ExecuteResult(controllerContext);
            }

            // Clearing the error marks it handled, so ASP.NET does not go on to its own error page
            // or customErrors redirect.
            context.Server.ClearError();
        }
    }
}

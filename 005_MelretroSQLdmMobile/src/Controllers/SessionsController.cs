/*
 * Serves a SQL Server asset's session views: a summary page with a metric chart, a paged
 * searchable list, a single-session detail, and a kill action. Each action first calls
 * IsUserAuthorizedForAsset with false to check view access, and killing also requires the true
 * check, which the messages describe as kill permission. Full-page actions set a breadcrumb and
 * show PermissionDenied when access fails. Their Ajax counterparts update the breadcrumb for the
 * current route and return null. The integer type parameter is cast to SessionsFilter wherever
 * sessions are looked up.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;
using Melretro.SQLdm.Mobile.Properties;

namespace Melretro.SQLdm.Mobile.Controllers
{
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class SessionsController : SecureControllerBase
    {
        /// <summary>
        /// tab, grouping, interval and selectedMetric are passed through so the page reopens with
        /// the same tab and chart settings.
        /// </summary>
        public ActionResult Index(int appId, int assetId, SessionsActiveTab tab, MetricGrouping grouping, int interval, MetricType? selectedMetric)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return View("PermissionDenied");
            }

            var bc = SetupBreadCrumb("Sessions");
            var summary = UIProcess.GetSessionsSummary(appId, assetId);

            SessionsModel model = new SessionsModel()
            {
                BackNavigationItem = bc,
                ApplicationId = appId,
                AssetId = assetId,
                ObjectName = UIProcess.GetObjectName(assetId).Alias,
                Tab = tab,
                MetricModel = CreateMetricModel(appId, assetId, grouping, interval, selectedMetric),
                SessionsSummary = summary
            };

            return View(model);
        }

        /// <summary>
        /// Records the current route as the Sessions Index breadcrumb without rendering anything; a
        /// null return reaches MVC, which sends an empty response.
        /// </summary>
        public EmptyResult IndexAjax(int appId, int assetId, SessionsActiveTab tab, MetricGrouping grouping, int interval, MetricType? selectedMetric)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return null;
            }

            UpdateBreadCrumb("Index", "Sessions");
            return new EmptyResult();
        }

        /// <summary>
        /// Returns a plain message string, never throws for denied access or demo mode. The checks
        /// run in order: view access, kill access, then demo mode.
        /// </summary>
        public string KillAjax(int appId, int assetId, int spid)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return "You do not have permission to view this SQL Server.";
            }

            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, true))
            {
                return "You do not have permission to kill sessions on this SQL Server.";
            }

            if (Settings.Default.IsInDemoMode)
                return "The product is currently in demo mode.  Sessions cannot be killed in demo mode.";

            var message = string.Empty;

            try
            {
                UIProcess.KillSQLSession(appId, assetId, spid);
                message = string.Format("Session {0} was killed successfully.", spid);
            }
            catch (UIProcessException ex)
            {
				message = string.Format("Session {0} could not be killed (it may no longer exist).  {1}", spid, ex.Message);
            }

            return message;
        }

        /// <summary>
        /// Validation is off so search text containing markup-like characters is accepted.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult List(int appId, int assetId, int type, int page, string searchText)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return View("PermissionDenied");
            }

            var model = GetSessions(appId, assetId, type, searchText, page);
            model.BackNavigationItem = SetupBreadCrumb("Sessions List");

            return View(model);
        }

        [ValidateInput(false)]
        public PartialViewResult ListAjax(int appId, int assetId, int type, int page, string searchText)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return null;
            }

            UpdateBreadCrumb("List", "Sessions");

            var model = GetSessions(appId, assetId, type, searchText, page);
            return PartialView("_SessionItems", model);
        }

        public ActionResult Item(int appId, int assetId, int type, int spid)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return View("PermissionDenied");
            }

            var bc = SetupBreadCrumb("Session");
            // A null session means the spid was not found for this filter, for example because it
            // has already ended.
            var session = UIProcess.GetSessionDetail(appId, assetId, (SessionsFilter)type, spid);
            SessionsModel model = null;
            if (session == null)
            {
                model = new SessionsModel()
                {
                    BackNavigationItem = bc,
                    AssetId = assetId,
                    Spid = spid,
                    ApplicationId = appId,
                    ObjectName = UIProcess.GetObjectName(assetId).Alias,
                    SessionExists = false
                };
            }
            else
            {
                // Kill permission is looked up only for an existing session, so the view knows
                // whether to offer the kill action.
                bool isAuthorized = UIProcess.IsUserAuthorizedForAsset(appId, assetId, true);

                model = new SessionsModel()
                {
                    BackNavigationItem = bc,
                    IsAuthorizedToKill = isAuthorized,
                    AssetId = assetId,
                    ApplicationId = appId,
                    ObjectName = UIProcess.GetObjectName(assetId).Alias,
                    Session = session,
                    SessionExists = true
                };
            }

            return View(model);
        }

        [ValidateInput(false)]
        private SessionsModel GetSessions(int appId, int assetId, int type, string searchText, int page)
        {
            // hasMore and totalCount come back through out parameters; page and the filter are
            // echoed in the model so the view can request the next page with the same search.
            bool hasMore = false;
            int totalCount;
            var sessions = UIProcess.GetSessions(appId, assetId, searchText, (SessionsFilter)type, page, out hasMore, out totalCount);

            return new SessionsModel()
            {
                Page = page,
                HasMore = hasMore,
                TotalCount = totalCount,
                FilterType = type,
                SearchText = searchText,
                AssetId = assetId,
                ApplicationId = appId,
                ObjectName = UIProcess.GetObjectName(assetId).Alias,
                Sessions = sessions
            };
        }
    }
}

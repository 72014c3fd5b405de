/*
 * Serves the database pages for one monitored asset: a paged, searchable list, an Ajax refresh of
 * that list, and a detail page for one database. Each action first calls
 * UIProcess.IsUserAuthorizedForAsset with the appId and assetId. The two list actions share
 * GetDatabases to build their model, while Item combines details, files and active alerts into a
 * DatabasesModel.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;

namespace Melretro.SQLdm.Mobile.Controllers
{
    /// <summary>
    /// NoStore with a zero duration keeps responses out of the output cache, so every request
    /// reaches the action and runs its authorization check again.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class DatabasesController : SecureControllerBase
    {
        [ValidateInput(false)]
        public ActionResult List(int appId, int assetId, int page, string searchText)
        {

            // A failed check renders the PermissionDenied view before any database data is loaded.
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return View("PermissionDenied");
            }

            var model = GetDatabases(appId, assetId, searchText, page);
            model.BackNavigationItem = base.SetupBreadCrumb("Databases");
            return View(model);

        }

        [ValidateInput(false)]
        public PartialViewResult ListAjax(int appId, int assetId, int page, string searchText)
        {

            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                // The Ajax variant returns null instead of a view when access is refused, so the
                // caller gets no markup to insert.
                return null;
            }

            // List creates a new breadcrumb with SetupBreadCrumb, but this Ajax path only updates
            // the existing entry for the List action and attaches no BackNavigationItem to the
            // model.
            UpdateBreadCrumb("List", "Databases");
            var model = GetDatabases(appId, assetId, searchText, page);
            return PartialView("DatabaseItems", model);

        }

        public ActionResult Item(int appId, int assetId, int state, string dbName)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return View("PermissionDenied");
            }

            var item = base.SetupBreadCrumb("Database");
            var dbDetails = UIProcess.GetDatabaseDetail(appId, assetId, dbName);
            var dbFiles = UIProcess.GetDatabaseFilesDetail(appId, assetId, dbName);
            DatabasesModel model = null;
            // The state integer from the request is cast straight to AlertStatus and is used only
            // as the alert model's CurrentView.
            AlertStatus currentAlertStatus = (AlertStatus) state;
            // A null detail result gives a model with DatabaseExists false and no Database,
            // DatabaseFiles or AlertModel, so the view must check that flag before it reads them.
            if (dbDetails == null)
            {
                model = new DatabasesModel
                            {
                                BackNavigationItem = item,
                                ApplicationId = appId,
                                AssetId = assetId,
                                ObjectName = UIProcess.GetObjectName(assetId).Alias,
                                DatabaseExists = false
                            };
            }
            else
            {
                model = new DatabasesModel
                            {
                                BackNavigationItem = item,
                                ApplicationId = appId,
                                AssetId = assetId,
                                ObjectName = UIProcess.GetObjectName(assetId).Alias,
                                DatabaseExists = true,
                                Database = dbDetails,
                                DatabaseFiles = dbFiles,
                                AlertModel = new AlertsModel 
                                                { 
                                                    Alerts = UIProcess.GetDatabaseActiveAlerts(appId, assetId, dbName),
                                                    ApplicationId = appId,
                                                    AssetId = assetId,
                                                    CurrentView = currentAlertStatus
                                                }
                            
                            };
              
            }
            
            return View(model);
        }

        [ValidateInput(false)]
        DatabasesModel GetDatabases(int appId, int assetId, string searchText, int page)
        {
            bool hasMore;
            int cnt;
            // hasMore and cnt come back through out parameters and are copied into HasMore and
            // TotalDatabaseCount, so the view can offer another page and show the total.
            var databases = UIProcess.GetDatabases(appId, assetId, searchText, page, out hasMore, out cnt);
            return new DatabasesModel
                       {
                           ApplicationId = appId,
                           AssetId = assetId,
                           ObjectName = UIProcess.GetObjectName(assetId).Alias,
                           Page = page,
                           HasMore = hasMore,
                           TotalDatabaseCount = cnt,
                           SearchText = searchText,
                           Databases = databases
                       };
        }
    }
}

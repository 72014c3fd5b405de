/*
 * Lets a user choose a server, database and saved template, run SQL text against it, and view the
 * result sets. The GET Index builds the form from the user's assets, the templates and the last
 * run query. The POST Index runs the query through UIProcess and renders QueryResults, turning any
 * exception into the results model's Error. Before the query runs, the posted values are copied
 * into route data so the breadcrumb can rebuild this page's URL, and the results page takes its
 * back link from the top of SessionHandler.BreadCrumbs. In demo mode, templates and result rows
 * come from settings and fixed sample data instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Models;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Properties;
using Elmah;

namespace Melretro.SQLdm.Mobile.Controllers
{
    /// <summary>
    /// Zero duration with NoStore keeps browsers and proxies from caching, so each request reaches
    /// the action and sees current results.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class RunQueryController : SecureControllerBase
    {
        /// <summary>
        /// Unicode no-break space (U+00A0), stripped from posted query text before it is run.
        /// </summary>
        private const int NOBREAKSPACE = 0xA0;

        public ActionResult Index(Nullable<int> appId, Nullable<int> assetId, string databaseName, Nullable<int> templateId, Nullable<int> rowCount)
        {
            RunQueryModel model = new RunQueryModel() { ApplicationId = appId, AssetId = assetId, DatabaseName = databaseName, TemplateId = templateId, RowCount = rowCount };
            // Sorted by alias so the server picker lists assets alphabetically.
            model.Servers = UIProcess.GetUserAssets(null, true).OrderBy(a => a.Alias).ToList();
            model.Templates = Settings.Default.IsInDemoMode ? GetDemoTemplates(appId) : UIProcess.GetQueryTemplates();
            model.QueryText = UIProcess.GetLastRunQuery();

            var nav = new NavigationItem
            {
                Caption = "Run Query",
                Url = HttpContext.Request.Url.ToString(),
                Values = Url.RequestContext.RouteData.Values
            };
            // The value SetupBreadCrumb returns, not the local item built above, becomes the
            // page's back link.
            nav = SetupBreadCrumb(nav);

            model.BackNavigationItem = nav;

            return View(model);
        }

        /// <summary>
        /// Request validation is turned off because posted SQL often contains characters such as
        /// '&lt;' that ASP.NET would otherwise reject.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult Index(RunQueryModel model)
        {
            if (Settings.Default.IsInDemoMode)
            {
                UpdateBreadCrumb(model);

                RunQueryResultsModel results;
                try
                {
                    // In demo mode a chosen template's settings text is run and any typed
                    // QueryText is ignored; a null ApplicationId or AssetId makes .Value throw,
                    // which the catch below turns into Error.
                    if (model.TemplateId.HasValue)
                    {
                        string query = GetDemoQueryText(model.TemplateId.Value);
                        results = UIProcess.RunQuery(model.ApplicationId.Value, model.AssetId.Value, model.DatabaseName, query, model.RowCount, true);
                    }
                    else
                    {
                        // With no template selected, demo mode returns the canned three-set result
                        // instead of querying.
                        results = GetDemoModel();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is shown on the results page rather than raised, and unlike
                    // GetDatabases it is not signalled to Elmah.
                    results = new RunQueryResultsModel() { Error = ex };
                }

                // Peek reads the newest breadcrumb without removing it, so the stack is left as
                // UpdateBreadCrumb set it.
                results.BackNavigationItem = SessionHandler.BreadCrumbs.Peek();

                return View("QueryResults", results);
            }
            else
            {
                UpdateBreadCrumb(model);

                RunQueryResultsModel results;
                string query;
                try
                {
                    // Both IDs are required; when either is missing the error is returned as a
                    // model without throwing.
                    if (model.ApplicationId.HasValue && model.AssetId.HasValue)
                    {
                        query = model.QueryText.Replace(Convert.ToChar(NOBREAKSPACE).ToString(), "");
                        results = UIProcess.RunQuery(model.ApplicationId.Value, model.AssetId.Value, model.DatabaseName, query, model.RowCount, true);
                    }
                    else
                        results = new RunQueryResultsModel() { Error = new Exception("An application and asset ID must be provided.") };
                }
                catch (Exception ex)
                {
                    results = new RunQueryResultsModel() { Error = ex };
                }

                results.BackNavigationItem = SessionHandler.BreadCrumbs.Peek();

                return View("QueryResults", results);
            }
        }

        /// <summary>
        /// Writes the posted form values into the current route data, then lets the base overload
        /// record the RunQuery Index breadcrumb from it. The route values are set first so that the
        /// breadcrumb can reproduce a GET URL with the same selections.
        /// </summary>
        private void UpdateBreadCrumb(RunQueryModel model)
        {
            if (model == null)
                return;

            Url.RequestContext.RouteData.Values.Add("appId", model.ApplicationId);
            Url.RequestContext.RouteData.Values.Add("assetId", model.AssetId);
            Url.RequestContext.RouteData.Values.Add("databaseName", model.DatabaseName);
            Url.RequestContext.RouteData.Values.Add("rowCount", model.RowCount);
            // A missing template removes any templateId route value, so a stale one is not carried
            // into the breadcrumb URL.
            if (model.TemplateId.HasValue)
                Url.RequestContext.RouteData.Values.Add("templateId", model.TemplateId);
            else
                Url.RequestContext.RouteData.Values.Remove("templateId");

            UpdateBreadCrumb("Index", "RunQuery");
        }

        public PartialViewResult GetDatabasesAjax(int appId, int assetId)
        {
            var model = GetDatabases(appId, assetId);

            return PartialView("_Databases", model);
        }

        private RunQueryDatabasesModel GetDatabases(int appId, int assetId)
        {
            try
            {
                // The asset's instance name, not its ID, is what the database list lookup takes.
                var instanceName = UIProcess.GetObjectName(assetId).Name;
                
                // Each pair's value is treated as a system flag: sorting descending on the bool
                // puts true first, and GroupBy keeps first-seen order, so System comes before User
                // with names ascending inside each. Example: {master:true, sales:false,
                // model:true} gives System[master, model], User[sales].
                var databaseGroups = UIProcess.GetDatabaseList(appId, instanceName)
                  .OrderByDescending(a => a.Value).ThenBy(a => a.Key).GroupBy(a => a.Value)
                  .Select(a => new DatabaseGrouping() { Name = a.Key ? "System" : "User", Databases = a.Select(b => b.Key).ToList() })
                  .ToList();
                
                return new RunQueryDatabasesModel() { DatabaseGroups = databaseGroups };
            }
            catch (Exception ex)
            {
                // The error is logged through Elmah and also returned in the model so the partial
                // can display it.
                ErrorSignal.FromCurrentContext().Raise(ex);
                return new RunQueryDatabasesModel() { Error = ex };
            }
        }

        public MvcHtmlString GetQueryTextAjax(int appId, int templateId)
        {
            // In demo mode the text comes from settings; an unknown template ID yields an empty
            // string.
            if (Settings.Default.IsInDemoMode)
                return new MvcHtmlString(GetDemoQueryText(templateId));

            return new MvcHtmlString(UIProcess.GetQueryText(appId, templateId));
        }

        public EmptyResult SaveQueryTemplateAjax(int appId, int templateId, string name, string query)
        {
            // Demo mode skips the save and still answers with an empty response.
            if (Settings.Default.IsInDemoMode)
                return new EmptyResult();

            UIProcess.SaveQueryTemplate(appId, templateId, name, query);
            return new EmptyResult();
        }

        public PartialViewResult SaveQueryTemplateAsAjax(string name, string query)
        {
            int appId, templateId;
            // The out values tell the _Templates partial which application and template to mark as
            // selected after the save. The demo branch has no catch, so its exceptions propagate.
            if (Settings.Default.IsInDemoMode)
            {
                var templates = UIProcess.SaveQueryTemplateAs(name, query, out appId, out templateId);
                var model = new RunQueryTemplatesModel() { Templates = templates, SelectedApplicationId = appId, SelectedTemplateId = templateId };

                return PartialView("_Templates", model);
            }
            else
            {
                try
                {
                    var templates = UIProcess.SaveQueryTemplateAs(name, query, out appId, out templateId);
                    var model = new RunQueryTemplatesModel() { Templates = templates, SelectedApplicationId = appId, SelectedTemplateId = templateId };

                    return PartialView("_Templates", model);
                }
                catch (Exception ex)
                {
                    // Logged through Elmah, then returned as Error so the partial renders the
                    // failure.
                    ErrorSignal.FromCurrentContext().Raise(ex);
                    var model = new RunQueryTemplatesModel() { Error = ex };

                    return PartialView("_Templates", model);
                }
            }
        }

        public EmptyResult DeleteQueryTemplateAjax(int appId, int templateId)
        {
            UIProcess.DeleteQueryTemplate(appId, templateId);
            return new EmptyResult();
        }

        /// <summary>
        /// index is zero-based: Count &gt;= index+1 means the set exists, so with 3 sets index 2 is
        /// shown and index 3 yields a null model. Demo mode ignores index and always returns set 0.
        /// </summary>
        public PartialViewResult GetQueryResultSetAjax(int index)
        {
            RunQueryResultsModel model = null;
            if (Settings.Default.IsInDemoMode)
            {
                model = GetDemoModel();
                return PartialView("_QueryRowSet", model);
            }

            model = UIProcess.GetLastRunQueryResults();
            if (model != null && model.ResultSet.Count >= (index+1))
            {
                model.ActiveResultIndex = index;
                return PartialView("_QueryRowSet", model);
            }

            return PartialView("_QueryRowSet", null);
        }

        /// <summary>
        /// Builds three result sets of five identical rows with a 10 ms duration and the first set
        /// active.
        /// </summary>
        private RunQueryResultsModel GetDemoModel()
        {
            RunQueryResultsModel model = new RunQueryResultsModel();
            model.BackNavigationItem = SetupBreadCrumb("Run Query Demo");

            model.ActiveResultIndex = 0;
            model.Duration = new TimeSpan(0, 0, 0, 0, 10);

            var resultSet = new List<IEnumerable<object>>();
            for (int r = 0; r < 3; r++)
            {
                var recordSet = new DemoRecord[5];
                for (int i = 0; i < recordSet.Length; i++)
                    recordSet[i] = new DemoRecord { First = "Demo", Last = "Result" };
                resultSet.Add(recordSet);
            }
            
            model.ResultSet = resultSet;
            return model;
        }

        private IList<QueryTemplate> GetDemoTemplates(Nullable<int> appId)
        {
            // Without an appId the demo templates belong to application 1.
            int applicationId = 1;
            if(appId.HasValue)
                applicationId = appId.Value;

            var templates = new List<QueryTemplate>();
            var t1 = new QueryTemplate();
            var t2 = new QueryTemplate();
            var t3 = new QueryTemplate();
            t1.ApplicationId = applicationId;
            // Template IDs 1–3 match the cases GetDemoQueryText handles.
            t1.TemplateId = 1;
            t1.Name = "Demo Query 1";
            t1.QueryText = Settings.Default.DemoQueryTemplate01;
            
            t2.ApplicationId = applicationId;
            t2.TemplateId = 2;
            t2.Name = "Demo Query 2";
            t2.QueryText = Settings.Default.DemoQueryTemplate02;
            
            t3.ApplicationId = applicationId;
            t3.TemplateId = 3;
            t3.Name = "Demo Query 3";
            t3.QueryText = Settings.Default.DemoQueryTemplate03;
            
            templates.Add(t1);
            templates.Add(t2);
            templates.Add(t3);
            return templates;
        }

        private string GetDemoQueryText(int templateId)
        {
            // IDs outside 1–3 give an empty string, not an error.
            switch (templateId)
            { 
                case 1:
                    return Settings.Default.DemoQueryTemplate01;
                case 2:
                    return Settings.Default.DemoQueryTemplate02;
                case 3:
                    return Settings.Default.DemoQueryTemplate03;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Row shape for the fake demo result sets.
        /// </summary>
        private class DemoRecord
        {
            public string First { get; set; }
            public string Last { get; set; }
        }
    }
}

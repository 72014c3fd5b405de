/*
 * Serves the mobile asset pages and the chart data behind them: active alert lists and details, a
 * resources page, and JSON series for metric and panel charts. Every action first checks that the
 * user may see the application and asset pair. Page actions answer a failed check with the
 * PermissionDenied view, while the Ajax and JSON actions return null. Back links come from a
 * session breadcrumb stack that is handled through SetupBreadCrumb and UpdateBreadCrumb. Metric
 * samples come from UIProcess.GetAssetMetricSamples, which is given HttpContext.Cache, and are
 * shaped into anonymous objects for the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;
using Melretro.Newsfeed.Core;
using Melretro.SQLdm.Mobile.Properties;
using Melretro.SQLdm.Mobile.Helpers.CachingProvider;

namespace Melretro.SQLdm.Mobile.Controllers
{
    /// <summary>
    /// Duration 0 with NoStore keeps every response out of the output cache and tells clients not
    /// to store it, so each request runs the action again.
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class AssetController : SecureControllerBase
    {
        #region Actions

        /// <summary>
        /// The breadcrumb is built from the current URL and route values, and the item that
        /// SetupBreadCrumb returns becomes the back link. The status argument only sets CurrentView
        /// and does not filter the alerts fetched for the category.
        /// </summary>
        public ActionResult Alerts(int appId, int assetId, AlertCategory category, AlertStatus? status)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return View("PermissionDenied");
            }
            var alertsBreadcrumb = new NavigationItem()
            {
                Caption = "Active Alerts",
                Url = HttpContext.Request.Url.ToString(),
                Values = Url.RequestContext.RouteData.Values
            };

            alertsBreadcrumb = SetupBreadCrumb(alertsBreadcrumb);

            var model = new AssetAlertModel()
            {
                ApplicationId = appId,
                AssetId = assetId,
                 ObjectName  = UIProcess.GetObjectName( assetId).Alias,
                BackNavigationItem = alertsBreadcrumb,
                Category = category,
                AlertsModel = new AlertsModel()
                {
                    Alerts = UIProcess.GetAssetActiveAlerts(appId, assetId, category),
                    CurrentView = status,
                    ApplicationId = appId,
                    AssetId = assetId
                }
            };

            return View(model);
        }

        /// <summary>
        /// An unauthorized call yields null. Otherwise the only effect is the breadcrumb update,
        /// and the client gets an empty response.
        /// </summary>
        public EmptyResult AlertsAjax(int appId, int assetId, AlertCategory category, AlertStatus? status)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return null;
            }

            // This is the request's own route value dictionary, not a copy, so a key added here is
            // seen by UpdateBreadCrumb, which runs afterwards.
            var currenturldata = Url.RequestContext.RouteData.Values;

            if (!status.HasValue)
            {
                currenturldata.Add("status", null);
            }

            UpdateBreadCrumb(@"Alerts", @"Asset");

            return new EmptyResult();
        }

        /// <summary>
        /// Same breadcrumb handling as Alerts, but for one active alert looked up by its id within
        /// the asset.
        /// </summary>
        public ActionResult Alert(int appId, int assetId, int alertId)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return View("PermissionDenied");
            }
            var alertsBreadcrumb = new NavigationItem()
            {
                Caption = "Alert Detail",
                Url = HttpContext.Request.Url.ToString(),
                Values = Url.RequestContext.RouteData.Values
            };

            alertsBreadcrumb = SetupBreadCrumb(alertsBreadcrumb);

            var model = new AlertModel()
            {
                ApplicationId = appId,
                AssetId = assetId,
                 ObjectName  = UIProcess.GetObjectName( assetId).Alias,
                Alert = UIProcess.GetAssetActiveAlert(appId, assetId, alertId),
                BackNavigationItem = alertsBreadcrumb
            };

            return View(model);

        }

        /// <summary>
        /// When the top breadcrumb already points at this controller and action, the request is a
        /// revisit of the same page, for example with another interval. In that case the top entry
        /// is updated rather than a new one pushed.
        /// </summary>
        public ActionResult Resources(int appId, int assetId, MetricGrouping grouping, int interval, MetricType? selectedMetric)
        {
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return View("PermissionDenied");
            }
            // Peek reads the top entry without removing it, so at least one breadcrumb must
            // already be in the session.
            var breadCrumb = SessionHandler.BreadCrumbs.Peek();
            var currenturldata = Url.RequestContext.RouteData.Values;

            if (Equals(breadCrumb.Values["controller"], currenturldata["controller"]) && Equals(breadCrumb.Values["action"], currenturldata["action"]))
            {
                if (!selectedMetric.HasValue)
                {
                    // Adding a null selectedMetric key makes the route values used for the breadcrumb
                    // match whether or not the parameter was given. Add throws if the key is
                    // already in the dictionary.
                    currenturldata.Add("selectedMetric", null);
                }
                UpdateBreadCrumb(@"Resources", @"Asset");
                // After the update, the second entry in enumeration order (the one beneath the top
                // for a stack) is the page before this one and serves as the back link. This needs
                // at least two entries.
                breadCrumb = SessionHandler.BreadCrumbs.ElementAt(1);
            }
            else
            {


                // On first arrival the caption is the grouping's enum name, and the item is pushed
                // through SetupBreadCrumb.
                breadCrumb = new NavigationItem()
                {
                    Caption = grouping.ToString(),
                    Url = HttpContext.Request.Url.ToString(),
                    Values = Url.RequestContext.RouteData.Values
                };
                breadCrumb = SetupBreadCrumb(breadCrumb);
            }

            var model = new ResourcesModel()
            {
                ApplicationId = appId,
                AssetId = assetId,
                 ObjectName  = UIProcess.GetObjectName( assetId).Alias,
                BackNavigationItem = breadCrumb,
                MetricModel = CreateMetricModel(appId, assetId, grouping, interval, selectedMetric)
            };

            return View(model);
        }

        /// <summary>
        /// Each mt token is "type!instance". For example, "12!tempdb" gives type 12 with instance
        /// "tempdb", and "12!" gives type 12 with a null instance. A token without '!' throws
        /// IndexOutOfRangeException, and a non-numeric type throws FormatException.
        /// </summary>
        public JsonResult Sampling(int appId, int assetId, MetricGrouping grouping, int interval, string[] mt)
        {
            if (mt == null || !UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return null;
            }

            // This query is lazy, so the tokens are parsed only when the JSON result is
            // serialized.
            var metricTypes = mt.Select(m =>
                                            {
                                                return new
                                                    {
                                                        type = (MetricType) int.Parse(m.Split('!')[0]),
                                                        instance = m.Split('!')[1]
                                                    };
                                            }).Select(m => new {type = m.type, instance = string.IsNullOrEmpty(m.instance) ? null : m.instance});
            // ToList fetches the samples once, because both parts of the response enumerate them.
            var metrics = UIProcess.GetAssetMetricSamples(appId, assetId, HttpContext.Cache, interval).ToList();
			 
            // groups walks the metrics of every section in the grouping, gathers their samples,
            // and keys them by type and instance. It reports the last sample of each key in list
            // order as the current value and status. metrics builds one time-ordered series per
            // requested token. A null instance matches only samples whose Instance is also null.
            return Json(new
            {
                groups = Utility.MetricGroupings[grouping].SelectMany(s => s.Metrics.GroupJoin(metrics, g => g, m => m.Type, (g, m) => m).SelectMany(m => m).GroupBy(m => new { m.Type, m.Instance }).Select(m => m.LastOrDefault()).Select(m => new
                {
                    i = (int)m.Type,
                    instance = m.Instance,
                    v = m.ValueParsed,
                    s = m.StatusImageUrl,
                    t = (int)m.Status
                })),
                metrics = metricTypes.Select(s => new
                                                 {
                                                     id = s.type,
                                                     legend = s.instance ?? Utilities.GetEnumDescription(s.type),
                                                     values = metrics.Where(m => m.Type == s.type && m.Instance == s.instance).OrderBy(m=>m.SampleTime).Select(
                                                         m => new
                                                                  {
                                                                      x = Utility.ToClientLocalTime(m.SampleTime,TimeZoneInfo.Local),
                                                                      y = m.Value
                                                                  })
                                                 })
            }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Unlike Sampling, mt holds plain numeric metric types here. Samples cover the configured
        /// panel interval and only the requested types. The panel definition for chartGrouping and
        /// placeHolderIndex supplies each series' chart settings.
        /// </summary>
        public JsonResult PanelSampling(int appId, int assetId, ChartGrouping chartGrouping, int placeHolderIndex, string instance, string[] mt)
        {
            if (mt == null || !UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return null;
            }
            var metricTypes = mt.Select(m =>(MetricType)int.Parse(m));
            var panelSamples = UIProcess.GetAssetMetricSamples(appId, assetId, HttpContext.Cache, Settings.Default.LargeFormFactorPanelChartIntervalMinutes).Where(s => metricTypes.Contains(s.Type)).ToList();
            var panels = Utility.ChartPanels(appId, assetId);
            // The join keeps only requested types that the panel slot defines, and yields their
            // definitions in request order.
            var metrics = mt.Select(m => (MetricType)int.Parse(m)).Join(panels[chartGrouping][placeHolderIndex].Metrics, (t) => t, (m) => m.MetricType, (m, s) => s);
            IEnumerable<string> instances = null;
            // Database panels chart the five instances whose last sample has the highest value.
            // For example, last values A=40, B=90 and C=10 give the order B, A, C. Other panels
            // chart only the instance passed in.
            if (chartGrouping == ChartGrouping.Databases)
            {
                instances =
                   panelSamples.GroupBy(s => s.Instance).Select(g => new {Instance = g.Key, Value = g.Last()}).OrderByDescending(i => i.Value.Value).Select(i => i.Instance).Take(5);
            }
            else
            {
                instances = new List<string> {instance};
            }
            var panelMetrics = panelSamples.Where(s => instances.Contains( s.Instance)).OrderBy(s=>s.SampleTime).Select(s=>s).ToList();
			// Max over nullable values gives null when every value is null or the list is empty.
			// Only gauges then fall back to the largest sample value.
			var yAxisMax = panelMetrics.Select(m => m.YAxisMax).Max();
            if (!yAxisMax.HasValue && panels[chartGrouping][placeHolderIndex ].ChartType == PanelChartType.Gauge)
                yAxisMax = panelMetrics.Select(m => m.Value).Max();
            // DefaultIfEmpty lets the status maximum return the default status instead of throwing
            // when there are no samples.
            return Json(new
            {

                yAxisMax = yAxisMax,
                yAxisMaxStatus = panelMetrics.Select(m => m.Status).DefaultIfEmpty().Max(),
                metrics = panelMetrics.Join(metrics, m => m.Type, t => t.MetricType, (s, m) => new { metric = m, sample = s })
                                             .Select(m => new
                                             {
                                                 id = m.metric.MetricType,
                                                 legend = chartGrouping == ChartGrouping.Databases ? m.sample.Instance : Utilities.GetEnumDescription(m.metric.MetricType),
                                                 type = m.metric.Fill ? "area" : "line",
                                                 fillColorStart = chartGrouping == ChartGrouping.Databases ? null : m.metric.FillColorStart,
                                                 fillColorEnd = chartGrouping == ChartGrouping.Databases ? null : m.metric.FillColorEnd,
                                                 gradientStep = 0,
                                                 lineColor = chartGrouping == ChartGrouping.Databases ? null : m.metric.LineColor,
                                                 x = Utility.ToClientLocalTime(m.sample.SampleTime,TimeZoneInfo.Local),
                                                 y = m.sample.Value
                                             })
                               .GroupBy(t => new { id = t.id,legend=t.legend,type=t.type,fillColorStart = t.fillColorStart,fillColorEnd=t.fillColorEnd,gradientStep = t.gradientStep,lineColor=t.lineColor })
                               .Select(t => new
                               {
                                   MetricMeta = t.Key,
                                   Metrics = t.Select(m=> new { x=m.x,y=m.y}).OrderBy(m=>m.x)

                               }).Select(s=> new
                               {
                                   id = s.MetricMeta.id,
                                   legend = s.MetricMeta.legend,
                                   type = s.MetricMeta.type,
                                   fillColorStart = s.MetricMeta.fillColorStart,
                                   fillColorEnd = s.MetricMeta.fillColorEnd,
                                   gradientStep = s.MetricMeta.gradientStep,
                                   lineColor = s.MetricMeta.lineColor,
                                   values = s.Metrics.Select(m=> new { x=m.x,y=m.y})
                               })
            }, JsonRequestBehavior.AllowGet);
        }
      
        /// <summary>
        /// Builds the database list for one metric. Each instance is paired with its last sample's
        /// value in list order, cast to int?, and the list is sorted with the highest value first.
        /// </summary>
        public PartialViewResult PanelDatabaseListAjax(int appId, int assetId,  MetricType metric)
        {

            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId))
            {
                return null;
            }
            var panelSamples = UIProcess.GetAssetMetricSamples(appId, assetId, HttpContext.Cache, Settings.Default.LargeFormFactorPanelChartIntervalMinutes).Where(s=>s.Type==metric).ToList();
            var panelMetrics = panelSamples.GroupBy(s=>s.Instance).Select(g =>new KeyValuePair<string, int?>(g.Key, (int?)g.Last().Value)).OrderByDescending(i=>i.Value);
            return PartialView("_PanelDatabaseList", panelMetrics);
        }
        #endregion
    }
}

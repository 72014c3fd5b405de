/*
 * Serves the SQL Server Agent page for one asset: the asset name, its active service alerts, agent
 * details and a paged, filtered job list. Every action first calls
 * UIProcess.IsUserAuthorizedForAsset with false for viewing access. The two command actions also
 * require a second check with true and refuse to act in demo mode. Those command actions return
 * plain strings that are shown to the user. Services and FilterJobsAjax both load the agent's jobs
 * and pass them through FilterJobs, which filters by status and search text and then cuts one
 * page. FilterJobs asks for one extra job to find out whether more pages exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Models;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Controllers
{
    /// <summary>
    /// NoStore with Duration 0 stops caching, so job and alert states are always read fresh.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class ServicesController : SecureControllerBase
    {
        /// <summary>
        /// Request validation is off so that searchText can contain characters that would otherwise
        /// be rejected as markup.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult Services(int appId, int assetId, ServicesActiveTab tab, AlertStatus? alertStatus, JobsView jobStatus, int page, string searchText)
        {
            // make sure only authorized users can access this asset list
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                // Unauthorized users get the PermissionDenied view before any asset data is
                // loaded.
                return View("PermissionDenied");
            }

            NavigationItem nav = SetupBreadCrumb("Services");

            // The alerts are limited to the Services category, and the view filter uses the
            // nullable alertStatus.
            ServicesModel model = new ServicesModel()
            {
                ApplicationId = appId,
                AssetId = assetId,
                ObjectName = UIProcess.GetObjectName(assetId).Alias,
                BackNavigationItem = nav,
                CurrentView = jobStatus,
                Tab = tab,
                AlertModel = new Models.AlertsModel()
                {
                    Alerts = UIProcess.GetAssetActiveAlerts(appId, assetId, AlertCategory.Services),
                    ApplicationId = appId,
                    AssetId = assetId,
                    CurrentView = alertStatus
                },
                Agent = UIProcess.GetAgentInfo(appId, assetId),
                Page = page,
                SearchText = searchText == null ? "" : searchText,
                More = false
            };

            // The agent's full job list is replaced by the filtered page. CurrentViewCount is the
            // count after the status filter but before the search and paging.
            var jobsModel = FilterJobs(model.Agent.Jobs, jobStatus, model.Page, model.SearchText);
            model.CurrentViewCount = jobsModel.CurrentViewJobCount;
            model.Agent.Jobs = jobsModel.Jobs;
            model.More = jobsModel.More;

            return View(model);
        }

        [ValidateInput(false)]
        public EmptyResult ServicesAjax(int appId, int assetId, ServicesActiveTab tab, AlertStatus? alertStatus, JobsView jobStatus, int page, string searchText)
        {
            // make sure only authorized users can access this asset list
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                // Unauthorized callers get null instead of an EmptyResult, and the breadcrumb
                // update is skipped.
                return null;
            }

            // This action only keeps the Services breadcrumb up to date after client-side
            // navigation.
            UpdateBreadCrumb("Services", "Services");

            return new EmptyResult();
        }

        public string AgentCommandAjax(int appId, int assetId, string command)
        {
            // make sure only authorized users can access this asset list
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return "You do not have permission to view this SQL Server.";
            }

            // The second call passes true and must also succeed; according to its failure message
            // it governs starting and stopping the agent.
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, true))
            {
                return "You do not have permission to start or stop the SQL Server Agent on this SQL Server.";
            }

            // Demo mode is checked only after both permission checks pass, so unauthorized users
            // see the permission message instead.
            if (Properties.Settings.Default.IsInDemoMode)
            {
                return "The product is in currently in demo mode. Services cannot be started or stopped in demo mode.";
            }


            AgentCommand cmd;
            // Matching ignores case. Example: "Start" and "ON" become Start, "off" becomes Stop,
            // and "restart" returns the error text without contacting the agent.
            switch (command.ToLower())
            {
                case "start" :
                case "on":
                    cmd = AgentCommand.Start;
                    break;
                case "stop":
                case "off":
                    cmd = AgentCommand.Stop;
                    break;
                default :
                    return string.Format("{0} is not a recognized agent command.", command);                    
            }

            string responseMessage;
            // This past-tense verb is used only in the failure message.
            string successMessage = cmd == AgentCommand.Start ? "started" : "stopped";
            try
            {
                UIProcess.SQLAgentCommand(appId, assetId, cmd);

                // The success text prints the enum name, giving for example "The Start command was
                // successfully sent to the SQL Server Agent."
                responseMessage = string.Format("The {0} command was successfully sent to the SQL Server Agent.", cmd);

            }
            // something went wrong when trying to start/stop asset
            catch (UIProcessException ex)
            {

                // A UIProcessException is added to the returned text; other exceptions propagate.
                responseMessage = string.Format("The SQL Server Agent could not be {0}. {1}", successMessage, ex.Message);
            }

            return responseMessage;
        }

        [ValidateInput(false)]
        public PartialViewResult FilterJobsAjax(int appId, int assetId, JobsView jobStatus, int page, string searchText)
        {
            // make sure only authorized users can access this asset list
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return null;
            }

            // The breadcrumb is updated before the jobs are reloaded, just as ServicesAjax does.
            UpdateBreadCrumb("Services", "Services");
            
            // The agent is loaded again on every call, so each filter or page request sees the
            // current job states.
            AgentInfo agent = UIProcess.GetAgentInfo(appId, assetId);
            var model = FilterJobs(agent.Jobs, jobStatus, page, searchText);            
            
            // The filtered page is rendered with the _JobItems partial, which carries the More
            // flag so the client can ask for the next page.
            return PartialView("_JobItems", model);
        }


        public ActionResult JobItem(int appId, int assetId, Guid jobId)
        {
            // make sure only authorized users can access this asset list
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return View("PermissionDenied");
            }
            
            // The breadcrumb is labelled "Job Info"; the job is found by its Guid.
            NavigationItem nav = SetupBreadCrumb("Job Info");

            JobModel model = new JobModel()
            {
                ApplicationId = appId,
                AssetId = assetId,
                ObjectName = UIProcess.GetObjectName(assetId).Alias,
                BackNavigationItem = nav,
                Job = UIProcess.GetAgentJobInfo(appId, assetId, jobId)
            };

            return View(model);
        }

        public string AgentJobCommandAjax(int appId, int assetId, string JobName, string JobStep, string command)
        {
            // make sure only authorized users can access this asset list
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, false))
            {
                return "You do not have permission to view this SQL Server.";
            }

            // Same two-step authorization as AgentCommandAjax, with a message about jobs.
            if (!UIProcess.IsUserAuthorizedForAsset(appId, assetId, true))
            {
                return "You do not have permission to start or stop jobs on this SQL Server.";
            }

            if (Properties.Settings.Default.IsInDemoMode)
            {
                return "The product is in currently in demo mode. Services cannot be started or stopped in demo mode.";
            }


            AgentJobCommand cmd;
            // Only "start" and "stop" are accepted, in any case; the "on" and "off" aliases of the
            // agent command are not recognized here.
            switch (command.ToLower())
            {
                case "start":
                    cmd = AgentJobCommand.Start;
                    break;
                case "stop":
                    cmd = AgentJobCommand.Stop;
                    break;
                default:
                    return string.Format("{0} is not a recognized job action.", command);
            }

            string responseMessage;
            string successMessage = cmd == AgentJobCommand.Start ? "started" : "stopped";
            try
            {
                // JobName and JobStep are passed to UIProcess unchanged.
                UIProcess.SQLAgentJobCommand(appId, assetId, JobName, JobStep, cmd);
                responseMessage = string.Format("The job was successfully {0}.", successMessage);

            }
            // something went wrong when trying to start/stop asset
            catch (UIProcessException ex)
            {

                responseMessage = string.Format("The job could not be {0}. {1}", successMessage, ex.Message);
            }

            return responseMessage;
     
        }

        /// <summary>
        /// Filters by status first, counts the result, then applies the search and cuts out one
        /// page.
        /// </summary>
        private JobsModel FilterJobs(List<JobInfo> allJobs, JobsView jobsView, int page, string searchText)
        {
            bool more = false;
            // ToList makes a separate list, so the returned page never shares the caller's list.
            IEnumerable<JobInfo> jobs = allJobs.ToList();

            // Job views other than Failed and Running leave the list unfiltered.
            switch (jobsView)
            {
                case JobsView.Failed:
                    jobs = jobs.Where(j => j.LastJobStepRunStatus == JobStepRunStatus.Failed);
                    break;
                case JobsView.Running:
                    jobs = jobs.Where(j => j.IsRunning);
                    break;
            }
            // The count is taken before the search text is applied, so it is the total for the
            // status view.
            int count = jobs.Count();

            if (searchText != null)
            {
                // The search is a case-insensitive substring match on JobName.
                jobs = jobs.Where(j => j.JobName.ToLower().Contains(searchText.ToLower()));
            }

            // Pages start at 1. Example: with a page size of 20, page 2 skips 20 and takes 21. If
            // 21 jobs come back, more becomes true and the list is cut to 20. For page 0 the skip
            // is negative, and Skip then returns from the start.
            jobs = jobs.Skip((page - 1) * Properties.Settings.Default.AssetAgentJobsPageSize)
                .Take(Properties.Settings.Default.AssetAgentJobsPageSize + 1);

            // jobs is a lazy query, so Count() here and ToList() below each run the filter chain
            // again over the copied list.
            if (jobs.Count() > Properties.Settings.Default.AssetAgentJobsPageSize)
            {
                more = true;
                jobs = jobs.Take(Properties.Settings.Default.AssetAgentJobsPageSize);
            }

            return new JobsModel()
            {
                CurrentView = jobsView,
                CurrentViewJobCount = count,
                More = more,
                Jobs = jobs.ToList(),
            };
            
        }
    }
}

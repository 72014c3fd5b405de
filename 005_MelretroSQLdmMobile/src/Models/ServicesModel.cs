/*
 * Models the services view of a server. ServicesModel holds the active tab, alerts, agent, job
 * view, paging and search state, while the other classes carry agent, job and job-history data.
 * Enum states become display text through Utilities.GetEnumDescription, recomputed on each read.
 * Times are converted to client local time and formatted as text.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Melretro.Newsfeed.Core;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
	public class ServicesModel : BaseServerModel
	{
		public ServicesActiveTab Tab { get; set; }

        public AlertsModel AlertModel { get; set; }
        public JobsView CurrentView { get; set; }
		public int CurrentViewCount { get; set; }
		public AgentInfo Agent { get; set; }
		public int Page { get; set; }

		public string SearchText { get; set; }
		public Boolean More { get; set; }
	}
	public class JobsModel
	{
	    public JobsView CurrentView { get; set; }
		public int CurrentViewJobCount { get; set; }
		public Boolean More { get; set; }
		public List<JobInfo> Jobs { get; set; }
	}
	public class JobModel : BaseServerModel
	{
		public JobInfo Job { get; set; }
	}

	public class AgentInfo
	{
		public ServiceState ServiceState { get; set; }

		/// <summary>
		/// Has no backing field, so the text always follows the current ServiceState.
		/// </summary>
		public string AgentStatus
		{
			get
			{
				return Utilities.GetEnumDescription(ServiceState);
			}
		}

		public Boolean ActionsAllowed { get; set; }

		public int JobCount { get; set; }

		public List<JobInfo> Jobs { get; set; }
	}

	public class JobInfo
	{
		public Guid JobId { get; set; }
		public string JobName { get; set; }
		public string Category { get; set; }
		public bool Enabled { get; set; }
		public bool Scheduled { get; set; }
		public JobRunStatus JobRunStatus { get; set; }
		
		public string Status
		{
			get
			{
				return Utilities.GetEnumDescription(JobRunStatus);
			}
		}

		public bool IsRunning { get; set; }
		public JobStepRunStatus LastJobStepRunStatus { get; set; }
		public string LastRunStatus
		{
			get
			{
				return Utilities.GetEnumDescription(LastJobStepRunStatus);
			}
		}

		public DateTime? LastRunStartTime { get; set; }
		/// <summary>
		/// A null start time gives an empty string, never null.
		/// </summary>
		public string LastRunParsed
		{
			get
			{
				if (LastRunStartTime.HasValue)
				{
					// No culture is passed, so the month abbreviation comes from the current
					// thread culture. The format "MMM d yyyy H:mm:ss" leaves the day and 24-hour
					// hour unpadded, for example 9:05:07.
					return LastRunStartTime.Value.ToClientLocalTime().ToString("MMM d yyyy H:mm:ss");
				}
				else
				{
					return "";
				}
			}
		}

		public TimeSpan LastRunDuration { get; set; }

		public DateTime? NextRunStartTime { get; set; }
		/// <summary>
		/// Uses the same null rule and format as LastRunParsed, applied to NextRunStartTime.
		/// </summary>
		public string NextRunParsed
		{
			get
			{
				if (NextRunStartTime.HasValue)
				{
					return NextRunStartTime.Value.ToClientLocalTime().ToString("MMM d yyyy H:mm:ss");
				}
				else
				{
					return "";
				}
			}
		}

		public string Owner { get; set; }
		public string Description { get; set; }

		public List<JobHistory> JobHistory { get; set; }
	}

	public class JobHistory
	{
		public Guid JobId { get; set; }
		public String JobName { get; set; }

		public JobStepRunStatus JobStepRunStatus { get; set; }
		public string Status
		{
			get
			{
				return Utilities.GetEnumDescription(JobStepRunStatus);
			}
		}
		public DateTime StartTime { get; set; }
		public string StartTimeParsed
		{
			get
			{
				// StartTime is not nullable, so there is no empty-string case here. A default
				// DateTime is converted and formatted like any other value.
				return StartTime.ToClientLocalTime().ToString("MMM d yyyy H:mm:ss");
			}
		}
		public TimeSpan Duration { get; set; }
		public int Retries { get; set; }
		public string Message { get; set; }
	}
}

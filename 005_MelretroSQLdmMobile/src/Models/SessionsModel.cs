/*
 * Models the sessions view of a server. SessionsModel holds the filter, paging, tab and either a
 * list of sessions or a single one. SessionsSummary counts active and blocked processes and lead
 * blockers. SessionDetail describes one session and derives display text: memory as a size string,
 * the last command as HTML with line breaks, and a flag for any positive tempdb total. FilterType
 * is stored as an int and cast to SessionsFilter only when a caption is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
	public class SessionsModel : BaseServerModel
	{
		public int Spid { get; set; }
        public int FilterType { get; set; }

        /// <summary>
        /// Casts FilterType on each read. Preset filters map to fixed captions, and None shows the
        /// search text cut down by Utility.TruncateString to 10 with the IncludeEllipsis option.
        /// </summary>
        public string FilterTypeString
        {
            get
            {
                SessionsFilter filter = (SessionsFilter)(FilterType);
                switch (filter)
                {
                    case SessionsFilter.Active:
                        return "Active";
                    case SessionsFilter.Blocked:
                        return "Blocked";
                    case SessionsFilter.Blocking:
                        return "Blocking";
                    case SessionsFilter.BlockingChain:
                        return "Blocking Chain";
                    case SessionsFilter.None:
                        return Utility.TruncateString(this.SearchText, 10, TruncateOptions.IncludeEllipsis);
                    case SessionsFilter.TopCpu:
                        return "Top CPU";
                    case SessionsFilter.TopIo:
                        return "Top I/O";
                    case SessionsFilter.TopMemory:
                        return "Top Memory";
                    case SessionsFilter.TopWait:
                        return "Top Waiting Sessions";
                    // A cast from int never fails, so any value that matches no listed member
                    // lands here and returns SearchText unchanged, which may be null.
                    default:
                        return this.SearchText;
                }
            }
        }
        
		public string SearchText { get; set; }

	    public bool IsAuthorizedToKill { get; set; }

		public Boolean HasMore { get; set; }

		public int Page { get; set; }

		public int TotalCount { get; set; }

        // this property determines which tab is active
        public SessionsActiveTab Tab { get; set; }

		public MetricModel MetricModel { get; set; }
		public SessionsSummary SessionsSummary { get; set; }
		public List<SessionDetail> Sessions { get; set; }
		public SessionDetail Session { get; set; }
		public Boolean SessionExists { get; set; }
	}

	public class SessionsSummary
	{
		public DateTime UTCCollectionDateTime { get; set; }
		public int ActiveProcesses { get; set; }
		public int BlockedProcesses { get; set; }
		public int LeadBlockers { get; set; }
	}

	public class SessionDetail
	{
		public DateTime UTCCollectionDateTime { get; set; }
		public int Spid { get; set; }
		public string Type { get; set; }
		public string Status { get; set; }
		public string User { get; set; }
		public string Database { get; set; }
		public string Application { get; set; }
		public TimeSpan Cpu { get; set; }
		public TimeSpan CpuDelta { get; set; }
		public long? IO { get; set; }
		public long? IoDelta { get; set; }
		public decimal? Memory { get; set; }
		/// <summary>
		/// Passes the nullable Memory value unchanged to the GetFileSizeString extension.
		/// </summary>
		public string MemoryUsageString
		{
			get { return Memory.GetFileSizeString(); }
		}
		public string Host { get; set; }
		public string NetLibrary { get; set; }
		public string NetworkAddress { get; set; }
		public long? OpenTransactions { get; set; }
		public DateTime? LoginTime { get; set; }
		public DateTime? LastActivity { get; set; }
		public TimeSpan WaitTime { get; set; }
		public string WaitType { get; set; }

		public string WaitResource { get; set; }

		public Boolean? Blocking { get; set; }
		public int? BlockedBy { get; set; }
		public String LastCommand { get; set; }

		public string LastCommandString
		{
			get
			{
				// Null and empty commands both give an empty string.
				if (String.IsNullOrEmpty(LastCommand))
				{
					return String.Empty;
				}
				// The text is HTML-encoded first, so only the line breaks added here are markup.
				var lastCommand = System.Web.HttpUtility.HtmlEncode(LastCommand).Replace("\r\n", "<br/>");  // if we didn't do this, breaks in the middle of string
				// The pairs are replaced before single characters, so each line ending yields one
				// break. Replacing "\r" first would turn "a\r\nb" into "a<br/><br/>b", whereas
				// this order gives "a<br/>b". "\n\r" is also treated as one break.
				lastCommand = lastCommand.Replace("\n\r", "<br/>");
				lastCommand = lastCommand.Replace("\r", "<br/>");
				lastCommand = lastCommand.Replace("\n", "<br/>");
				return lastCommand;
			}
		}

        public TimeSpan VersionStoreElapsedTime { get; set; }

        public decimal? SessionUserAllocatedTotal { get; set; }
        public decimal? SessionUserDeallocatedTotal { get; set; }
        public decimal? SessionInternalAllocatedTotal { get; set; }
        public decimal? SessionInternalDeallocatedTotal { get; set; }
        public decimal? TaskUserAllocatedTotal { get; set; }
        public decimal? TaskUserDeallocatedTotal { get; set; }
        public decimal? TaskInternalAllocatedTotal { get; set; }
        public decimal? TaskInternalDeallocatedTotal { get; set; }
        /// <summary>
        /// BlockingSessions and LeadBlocker nest further SessionDetail instances inside this one.
        /// </summary>
        public List<SessionDetail> BlockingSessions { get; set; }
        public SessionDetail LeadBlocker { get; set; }

        /// <summary>
        /// True when any of the eight session or task totals (user or internal, allocated or
        /// deallocated) is above zero. A null total compares false, so null counts the same as
        /// zero. For example, all totals null except TaskInternalDeallocatedTotal = 8 gives true,
        /// and all zero gives false.
        /// </summary>
        public Boolean HasTempDbData
        {
            get
            {
                if ((SessionUserAllocatedTotal != null && SessionUserAllocatedTotal > 0) ||
                    (SessionUserDeallocatedTotal != null && SessionUserDeallocatedTotal > 0) ||
                    (SessionInternalAllocatedTotal != null && SessionInternalAllocatedTotal > 0) ||
                    (SessionInternalDeallocatedTotal != null && SessionInternalDeallocatedTotal > 0) ||
                    (TaskUserAllocatedTotal != null && TaskUserAllocatedTotal > 0) ||
                    (TaskUserDeallocatedTotal != null && TaskUserDeallocatedTotal > 0) ||
                    (TaskInternalAllocatedTotal != null && TaskInternalAllocatedTotal > 0) ||
                    (TaskInternalDeallocatedTotal != null && TaskInternalDeallocatedTotal > 0))
                    return true;

                return false;
            }
        }

        public bool IsEasterEgg { get; set; }
	}
}

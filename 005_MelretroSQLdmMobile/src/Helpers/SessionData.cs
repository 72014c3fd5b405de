/*
 * Holds one user's session state: the principal, the feed cursor, order, type and filter,
 * navigation breadcrumbs, client time zone, device capabilities and per-session configuration
 * tables. It is marked serializable, which session state stored outside the process requires.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Melretro.SQLdm.Mobile.Models;
using Melretro.SQLdm.Mobile.Properties;
using System.Security.Principal;

namespace Melretro.SQLdm.Mobile.Helpers
{
    [Serializable]
    class SessionData
    {
        /// <summary>
        /// Starts with empty breadcrumbs and configuration tables, so those getters do not return
        /// null unless they are replaced, and copies the help root from the LocalHelpRootUrl
        /// setting.
        /// </summary>
        internal SessionData()
        {
            // Ten is only the starting capacity; the stack grows past it.
            this.BreadCrumbs = new Stack<NavigationItem>(10);
            this.ApplicationAssetConfigurationTables = new Dictionary<string, DataTable>();
            this.HelpRootUrl = Settings.Default.LocalHelpRootUrl;
        }

        public IPrincipal Principal { get; set; }
        public int[] FeedCursor { get; set; }
        public DateTime AsOfDate { get; set; }
        public FeedView FeedOrder { get; set; }
        public FeedType FeedType { get; set; }
        public WallView FeedFilter { get; set; }
        public Stack<NavigationItem> BreadCrumbs { get; set; }
        public TimeZoneInfo ClientTimeZoneInfo { get; set; }
        public Dictionary<string, DataTable> ApplicationAssetConfigurationTables { get; set; }
        public bool IsLargeFormFactor { get; set; }
        public bool IsSvgSupported { get; set; }
        public string UserName { get; set; }
        public string HelpRootUrl { get; set; }
    }
}

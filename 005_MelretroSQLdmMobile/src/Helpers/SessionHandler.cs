/*
 * Gives static access to a single SessionData object kept in the ASP.NET session under one fixed
 * key. CreateSessionInfo has to run first in a session, because every other member reads the
 * object through GetSessionInfo, which redirects to the application root when the object is
 * missing. The properties pass straight through to that object and change its fields in place;
 * only CreateSessionInfo stores a new object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Melretro.SQLdm.Mobile.Models;
using Melretro.Newsfeed.Shared.Security;
using System.Security.Principal;
using System.Data;

namespace Melretro.SQLdm.Mobile.Helpers
{
    using System.Collections.Generic;

    public static class SessionHandler
    {
        private const string CURRENTSESSIONKEY = "CurrentSessionInfo";

        /// <summary>
        /// Creates a new instance of SessionData and stores it in a session variable.
        /// </summary>
        public static void CreateSessionInfo()
        {
            // Reads the session directly rather than through CurrentSessionInfo, so a missing
            // entry gives null here instead of triggering the redirect; an existing object is left
            // untouched.
            var info = (SessionData) HttpContext.Current.Session[CURRENTSESSIONKEY];
            if (info == null)
                CurrentSessionInfo = new SessionData();
        }

        public static IPrincipal CurrentPrincipal
        {
            get { return CurrentSessionInfo.Principal; }
            set { CurrentSessionInfo.Principal = value;}
        }

        public static int CurrentUserId
        {
            // Throws InvalidCastException if the stored principal is not a PulsePrincipal, and
            // NullReferenceException if none has been set.
            get { return ((PulsePrincipal) CurrentPrincipal).PulseUserId; }
        }

        public static int[] FeedCursor
        {
            get { return CurrentSessionInfo.FeedCursor; }
            set { CurrentSessionInfo.FeedCursor = value; }
        }

        public static DateTime AsOfDate
        {
            get { return CurrentSessionInfo.AsOfDate; }
            set { CurrentSessionInfo.AsOfDate = value;}
        }

        public static FeedView FeedOrder
        {
            get { return CurrentSessionInfo.FeedOrder; }
            set { CurrentSessionInfo.FeedOrder = value; }
        }

        public static FeedType FeedType
        {
            get { return CurrentSessionInfo.FeedType; }
            set { CurrentSessionInfo.FeedType = value; }
        }

        /// <summary>
        /// Get-only, so changes are made on the returned stack, which is the instance held in the
        /// session object.
        /// </summary>
        public static Stack<NavigationItem> BreadCrumbs
        {
            get { return CurrentSessionInfo.BreadCrumbs; }
        }

        public static TimeZoneInfo ClientTimeZoneInfo
        {
            get { return CurrentSessionInfo.ClientTimeZoneInfo; }
        }

        public static bool IsLargeFormFactor
        {
            get { return CurrentSessionInfo.IsLargeFormFactor; }
            set { CurrentSessionInfo.IsLargeFormFactor = value;}
        }

        public static bool IsSvgSupported
        {
            get { return CurrentSessionInfo.IsSvgSupported; }
            set { CurrentSessionInfo.IsSvgSupported = value; }
        }
        public static string CurrentUserName
        {
            get { return CurrentSessionInfo.UserName; }
            set { CurrentSessionInfo.UserName = value; }
        }

        public static void SetClientTimezone(int timezoneOffset, bool isDaylightSavingTime)
        {
            // Matches the standard offset in minutes east of UTC, plus whether the zone observes
            // daylight saving, and takes the first such system zone. For example, 330 with false
            // matches a +05:30 zone without DST, while -210 matches -03:30 because Hours and
            // Minutes are both negative. With no match the server's local zone is used.
            var timezone = TimeZoneInfo.GetSystemTimeZones().Where(z => z.BaseUtcOffset.Hours*60 + z.BaseUtcOffset.Minutes == timezoneOffset && z.SupportsDaylightSavingTime == isDaylightSavingTime).FirstOrDefault() ?? TimeZoneInfo.Local;
            CurrentSessionInfo.ClientTimeZoneInfo = timezone;
        }

        public static Dictionary<string, DataTable> ApplicationAssetConfigurationTables
        {
            get { return CurrentSessionInfo.ApplicationAssetConfigurationTables; }
        }

        public static string HelpRootUrl
        {
            get { return CurrentSessionInfo.HelpRootUrl; }
            set { CurrentSessionInfo.HelpRootUrl = value; }
        }

        private static SessionData CurrentSessionInfo
        {
            get { return GetSessionInfo(); }
            set { UpdateSessionInfo(value); }
        }

        private static void UpdateSessionInfo(SessionData sessionInfo)
        {
            if (sessionInfo == null)
            {
                throw new ArgumentNullException("sessionInfo");
            }
            HttpContext.Current.Session[CURRENTSESSIONKEY] = sessionInfo;
        }

        private static SessionData GetSessionInfo()
        {
            var info = (SessionData)HttpContext.Current.Session[CURRENTSESSIONKEY];
            // Sends the client to the application root with a trailing slash, such as "/" or
            // "/mobile/", when the session holds no data.
            if (info == null)
                HttpContext.Current.Response.Redirect(VirtualPathUtility.AppendTrailingSlash(HttpContext.Current.Request.ApplicationPath));

            return info;
        }
     }
}

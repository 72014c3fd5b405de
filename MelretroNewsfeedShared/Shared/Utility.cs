using System;

namespace Melretro.Newsfeed.Shared
{
    /// <summary>
    /// Helpers shared by the Newsfeed clients.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// How long ago something happened, for a feed: "Just now", "5 minutes ago", "3 hours ago",
        /// "Yesterday", or the date. Both times are in the same zone.
        /// </summary>
        public static string DisplayTime(DateTime time, DateTime now)
        {
            TimeSpan age = now - time;
            if (age < TimeSpan.FromMinutes(1))
                return "Just now";
            if (age < TimeSpan.FromHours(1))
                return age.Minutes == 1 ? "1 minute ago" : String.Format("{0} minutes ago", age.Minutes);
            if (time.Date == now.Date)
                return age.Hours == 1 ? "1 hour ago" : String.Format("{0} hours ago", age.Hours);
            if (time.Date == now.Date.AddDays(-1))
                return "Yesterday";
            return time.ToString(time.Year == now.Year ? "MMM d" : "MMM d yyyy");
        }
    }
}

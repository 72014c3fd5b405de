using System;
using System.Collections.Generic;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A user's notifications of one period (e.g. "Today").
    /// </summary>
    [Serializable]
    public class NotificationSummaryGroup
    {
        public string GroupName { get; set; }
        public List<NotificationSummary> SummaryList { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// One notification line. Text may name objects with placeholders; ObjectList holds the ids of the
    /// other objects an "@[ObjectList():n others]" placeholder stands for.
    /// </summary>
    [Serializable]
    public class NotificationSummary
    {
        public NotificationActivity NotificationActivity { get; set; }
        public string Text { get; set; }
        public DateTime UTCLastUpdate { get; set; }
        public List<int> ObjectList { get; set; }
    }
}

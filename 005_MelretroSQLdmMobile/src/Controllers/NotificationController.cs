/*
 * Builds the notifications page, turning each NotificationSummaryGroup from UIProcess into a view
 * model. Groups keep their name, and each summary gets an icon path chosen by its activity, a
 * last-update time converted from UTC to client local time, and text whose placeholder tags are
 * filled from the summary's object list. The page also gets a breadcrumb entry captioned
 * "Notifications" that points back to the current URL and route values.
 */
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;
using Melretro.Newsfeed.Shared.DataModel;
using System.Collections.Generic;
using System.Linq;

namespace Melretro.SQLdm.Mobile.Controllers
{
    [OutputCache(Duration = 0, NoStore = true, VaryByParam = "*")]
    public class NotificationController : SecureControllerBase
    {
        /// <summary>
        /// Loads all notification groups at once; the page has no paging or filtering.
        /// </summary>
        public ActionResult Index()
        {
            List<NotificationSummaryGroup> summaryGroupList = UIProcess.GetNotifications();

            NotificationModel model = new NotificationModel()
            {
                BackNavigationItem = SetupBreadCrumb(new NavigationItem
                {
                    Caption = "Notifications",
                    Url = HttpContext.Request.Url.ToString(),
                    Values = Url.RequestContext.RouteData.Values
                }),
                NotificationSummaryGroups = (from n in summaryGroupList
                                             select ConvertNotificationSummaryGroup(n)).ToList()
            };

            return View(model);
        }

        /// <summary>
        /// Keeps the group name and converts each summary in order, so the model keeps the grouping
        /// and order that UIProcess returned.
        /// </summary>
        private static NotificationSummaryGroupModel ConvertNotificationSummaryGroup(NotificationSummaryGroup summaryGroup)
        {
            return new NotificationSummaryGroupModel()
            {
                Name = summaryGroup.GroupName,
                NotificationSummaries = (from n in summaryGroup.SummaryList
                                         select ConvertNotificationSummary(n)).ToList()
            };
        }

        /// <summary>
        /// Maps one summary to its display model; several activities share an icon, such as every
        /// user create, update or delete using the profile icon.
        /// </summary>
        private static NotificationSummaryModel ConvertNotificationSummary(NotificationSummary summary)
        {
            // Activities with no case below keep this initial value as their Image.
            string img = "";
            switch (summary.NotificationActivity)
            {
                case NotificationActivity.UserInviteAccepted:
                    img = "Images/InviteAccepted16.png";
                    break;
                case NotificationActivity.TeamDelete:
                    img = "Images/ApplicationUpdate16.png";
                    break;
                case NotificationActivity.TeamCreate:
                    img = "Images/ApplicationUpdate16.png";
                    break;
                case NotificationActivity.UserUpdate:
                    img = "Images/Profile16.png";
                    break;
                case NotificationActivity.UserDelete:
                    img = "Images/Profile16.png";
                    break;
                case NotificationActivity.UserCreate:
                    img = "Images/Profile16.png";
                    break;
                // Comment activities show the single-comment icon when ObjectList is null or empty
                // and the multiple-comments icon otherwise; the same test is repeated for each
                // asset, service and user comment case.
                case NotificationActivity.AssetPostCommentUpdate:
                    img = (summary.ObjectList == null || summary.ObjectList.Count == 0) ? "Images/Comment16.png" : "Images/Comments16.png";
                    break;
                case NotificationActivity.ServicePostCommentUpdate:
                    img = (summary.ObjectList == null || summary.ObjectList.Count == 0) ? "Images/Comment16.png" : "Images/Comments16.png";
                    break;
                case NotificationActivity.AssetPostCommentDelete:
                    img = (summary.ObjectList == null || summary.ObjectList.Count == 0) ? "Images/Comment16.png" : "Images/Comments16.png";
                    break;
                case NotificationActivity.ServicePostCommentDelete:
                    img = (summary.ObjectList == null || summary.ObjectList.Count == 0) ? "Images/Comment16.png" : "Images/Comments16.png";
                    break;
                case NotificationActivity.AssetPostCommentCreate:
                    img = (summary.ObjectList == null || summary.ObjectList.Count == 0) ? "Images/Comment16.png" : "Images/Comments16.png";
                    break;
                case NotificationActivity.ServicePostCommentCreate:
                    img = (summary.ObjectList == null || summary.ObjectList.Count == 0) ? "Images/Comment16.png" : "Images/Comments16.png";
                    break;
                case NotificationActivity.UserPostCommentCreate:
                    img = (summary.ObjectList == null || summary.ObjectList.Count == 0) ? "Images/Comment16.png" : "Images/Comments16.png";
                    break;
                case NotificationActivity.UserFollow:
                    img = "Images/Follower16.png";
                    break;
                case NotificationActivity.ServiceFollow:
                    img = "Images/Follower16.png";
                    break;
                case NotificationActivity.UserLike:
                    img = "Images/Like16.png";
                    break;
                case NotificationActivity.AssetMentionUpdate:
                    img = "Images/Mention16.png";
                    break;
                case NotificationActivity.ServiceMentionUpdate:
                    img = "Images/Mention16.png";
                    break;
                case NotificationActivity.AssetPostUpdate:
                    img = "Images/Post16.png";
                    break;
                case NotificationActivity.ServicePostUpdate:
                    img = "Images/Post16.png";
                    break;
            }

            // The text's placeholder tags are filled from the same ObjectList that chose the
            // comment icon above.
            return new NotificationSummaryModel()
            {
                LastUpdate = Utility.ToClientLocalTime(summary.UTCLastUpdate),
                Text = Utility.UpdatePlaceholderTags(summary.Text, summary.ObjectList),
                Image = img
            };
        }
    }
}

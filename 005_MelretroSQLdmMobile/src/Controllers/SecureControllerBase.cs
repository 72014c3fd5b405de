/*
 * Turns newsfeed domain objects into view models for the mobile controllers that derive from this
 * authorized base, working out for each item which actions the signed-in user may take. The story,
 * comment and directory converters all read SessionHandler.CurrentUserId, and ConvertStory also
 * reads SessionHandler.FeedType, so their output depends on the current session. CreateMetricModel
 * fetches an asset's metric samples through UIProcess using the request's HttpContext cache. It
 * then arranges those samples under a preset grouping and adds null-valued entries for any metric
 * types that have no data.
 */
namespace Melretro.SQLdm.Mobile.Controllers {
    using System.Collections.Generic;
    using System.Linq;
    using Melretro.Newsfeed.Shared.DataModel;
    using Melretro.SQLdm.Mobile.Helpers;
    using Melretro.SQLdm.Mobile.Models;

    [SQLdmMobileAuthorize]
    public abstract class SecureControllerBase : ControllerBase {
        /// <summary>
        /// FollowHtml and IsFollowable use the same test: the story is a received alert, it was not
        /// sent by the current user, and the view is not a StoryView shown while the feed type is
        /// Feed. For example, an alert opened in StoryView with FeedType.Feed gets no follow link
        /// and IsFollowable is false. Liking needs a post, shared link or alert whose sender is a
        /// User other than the current user. A story counts as a user post only when its
        /// ApplicationId is 0.
        /// </summary>
        protected static PostModel ConvertStory(Story story, ViewType viewType) {
            return new PostModel {
                NumberOfComments = story.NumberComments,
                NumberOfUpdates = story.NumberUpdates,
                Posted = story.UTCPublished.ToClientLocalTime(),
                FromId = story.FromUserId,
                FromName = story.FromUserName,
                ToId = story.ToUserId,
                ToName = story.ToUserName,
                PostId = story.PostId,
                CommentId = story.CommentId,
                Text = story.Text.UpdatePlaceholderTags(story: story),
                LikeHtml = story.Likes.ParseToLikeHTML(),
                FollowHtml =
                    story.Activity == ActivityType.AlertReceived &&
                    story.FromUserId != SessionHandler.CurrentUserId &&
                    (viewType != ViewType.StoryView || SessionHandler.FeedType != FeedType.Feed)
                        ? story.Follows.ParseToFollowHTML("this")
                        : string.Empty,
                IsLikable = (story.Activity == ActivityType.Post || story.Activity == ActivityType.SharedLink
                                || story.Activity == ActivityType.AlertReceived)
                                && story.FromUserId != SessionHandler.CurrentUserId
                                && story.FromObjectType == DirectoryObjectType.User,
                IsLiked = story.Likes.Any(l => l == SessionHandler.CurrentUserId),
                IsFollowable = story.Activity == ActivityType.AlertReceived && story.FromUserId != SessionHandler.CurrentUserId && (viewType != ViewType.StoryView || SessionHandler.FeedType != FeedType.Feed),
                IsFollowed = story.Follows.Any(l => l == SessionHandler.CurrentUserId),
                IsDeletable = story.FromUserId == SessionHandler.CurrentUserId,
                ViewType = viewType,
                Activity = story.Activity,
                PostType = PostType.Story,
                ImportanceImage = ImportanceImage(story.Importance),
                IsUserPost = story.ApplicationId == 0,
                FromImageId = story.FromImageId
            };
        }

        /// <summary>
        /// Maps an importance level to a status icon file name. Any value other than the four that
        /// are checked keeps the unknown icon. The checks are separate ifs, but a value can equal
        /// only one of them, so at most one assignment replaces the default.
        /// </summary>
        private static string ImportanceImage(Importance importance) {
            string image = "StatusUnknown16x16.png";
            if(importance == Importance.Critical) {
                image = "StatusCritical16.png";
            }
            if (importance == Importance.Warning) {
                image ="StatusWarning16.png";
            }
            if (importance == Importance.Informational) {
                image ="StatusInformation16.png";
            }
            if (importance == Importance.OK) {
                image ="StatusOK16.png";
            }
            return image;
        }

        /// <summary>
        /// The optional story is used only to resolve placeholder tags in the comment text.
        /// ViewType is always StoryView because comments are shown only inside a story. The like
        /// and delete rules match those in ConvertStory, but a comment counts as a user post when
        /// its activity is Post rather than by application id.
        /// </summary>
        protected static PostModel ConvertComment(StoryComment storyComment, Story story = null) {
            var model = new PostModel
            {
                Posted = storyComment.UTCPublished.ToClientLocalTime(),
                FromId = storyComment.FromUserId,
                FromName = storyComment.FromUserName,
                Text = storyComment.Text.UpdatePlaceholderTags(story: story),
                PostId = storyComment.PostId,
                CommentId = storyComment.CommentId,
                LikeHtml = storyComment.Likes.ParseToLikeHTML(),
                IsLikable = (storyComment.Activity == ActivityType.Post || storyComment.Activity == ActivityType.SharedLink
                    || storyComment.Activity == ActivityType.AlertReceived)
                    && storyComment.FromUserId != SessionHandler.CurrentUserId
                    && storyComment.FromObjectType == DirectoryObjectType.User,
                IsLiked = storyComment.Likes.Any(l => l == SessionHandler.CurrentUserId),
                IsDeletable = storyComment.FromUserId == SessionHandler.CurrentUserId,
                ViewType = ViewType.StoryView,
                Activity = storyComment.Activity,
                PostType = PostType.Comment,
                ImportanceImage = ImportanceImage(storyComment.Importance),
                IsUserPost = storyComment.Activity == ActivityType.Post,
                FromImageId = storyComment.FromImageId
            };
            // Like and unlike entries replace the resolved text with fixed wording after the model
            // is built, so any placeholder resolution done above is discarded for them.
            if (storyComment.Activity == ActivityType.StoryLike) model.Text = "Likes this.";
            if (storyComment.Activity == ActivityType.StoryUnlike) model.Text = "Unlikes this.";
            return model;
        }

        /// <summary>
        /// The type tests below are independent ifs, not else-if. An object that matches several
        /// types collects the fields from each match, and a later match overwrites
        /// DirectoryObjectType. Objects that match none of the tests keep only the common fields
        /// set here.
        /// </summary>
        protected static DirectoryModel ConvertDirectoryObject(IDirectoryObject directoryObject)
        {
            var directory = new DirectoryModel
                                {
                                    Id = directoryObject.Id,
                                    Name = directoryObject.ResolveObjectName().Alias,
                                    ShortName = directoryObject.ShortName,
                                    IsFollowable = directoryObject.Id != SessionHandler.CurrentUserId,
                                    ImageId = directoryObject.ImageId
                                };

            if(directoryObject is Asset)
            {
                directory.DirectoryObjectType = DirectoryObjectType.Asset;
                directory.AssetType = (directoryObject as Asset).AssetType;
            }
            if(directoryObject is AssetEx)
            {
                // Requires at least one application on the asset, because First throws on an empty
                // sequence.
                directory.ApplicationId = (directoryObject as AssetEx).Applications.First();
            }
            if(directoryObject is Application)
            {
                directory.DirectoryObjectType = DirectoryObjectType.Application;
                directory.ApplicationType = (directoryObject as Application).ApplicationType;
                directory.EndPoint = (directoryObject as Application).EndPoint;
            }
            if(directoryObject is User)
            {
                directory.MobileNumber = ((User) directoryObject).MobilePhone;
                directory.WorkNumber = ((User) directoryObject).WorkPhone;
                directory.Title = ((User) directoryObject).Title;
                directory.EmailAddress = ((User) directoryObject).Name;
                directory.DirectoryObjectType = DirectoryObjectType.User;
            }
            // The follow and favourite flags are set only for objects that expose follower lists.
            // The follow HTML uses the resolved alias that was already stored in directory.Name.
            if (directoryObject is IDirectoryObjectEx)
            {
                directory.IsFollowed = (directoryObject as IDirectoryObjectEx).Followers.Any(l => l == SessionHandler.CurrentUserId);
                directory.IsFavorite = (directoryObject as IDirectoryObjectEx).Favorited.Any(f => f == SessionHandler.CurrentUserId);
                directory.FollowHtml = (directoryObject as IDirectoryObjectEx).Followers.ParseToFollowHTML(directory.Name);
            }
            return directory;
        }

        protected MetricModel CreateMetricModel(int appId, int assetId, MetricGrouping grouping, int interval, MetricType? selectedMetric)
        {
            // The interval and the request cache are passed straight to UIProcess.
            List<MetricSample> metrics = UIProcess.GetAssetMetricSamples(appId, assetId, HttpContext.Cache, interval);
            // For each group in the chosen grouping, every listed metric type is left-joined to
            // the fetched samples. A type with no samples gets one placeholder with a null Value,
            // so every configured type still shows. The results are then grouped by type and
            // instance, and only the last sample of each pair is kept. For example, types A and B
            // with two samples of A on instance 1 and none of B give A's second sample plus a null
            // B placeholder. A null selectedMetric stays null; otherwise the enum is stored as its
            // int value.
            return new MetricModel
            {
                MetricGrouping = grouping,
                Metrics = Utility.MetricGroupings[grouping].Select(s => new MetricSampleGroup
                {
                    GroupHeading = s.GroupHeading,
                    Samples = (from g in s.Metrics
                               join m in metrics on g equals m.Type into grp
                               from t in grp.Count() > 0 ? grp : new List<MetricSample> { new MetricSample { Type = g, Value = null } }
                               select t)
                              .GroupBy(m => new { m.Type, m.Instance })
                              .Select(m => m.LastOrDefault()).ToList()
                }).ToList(),
                ApplicationId = appId,
                AssetId = assetId,
                SelectedMetric = selectedMetric == null ? (int?) null : (int) selectedMetric,
                Interval = interval
            };
        }
    }
}

/*
 * Names the kinds of activity a notification reports. Members without a Description make
 * Utilities.GetEnumDescription return the member name, while the described ones return their
 * label. The values are implicit and count up from zero in declaration order, so inserting or
 * moving a member renumbers every member after it.
 */
using System.ComponentModel;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// What a notification tells a user of.
    /// </summary>
    public enum NotificationActivity
    {
        /// <summary>
        /// UserInviteAccepted is 0, so it is the value of any NotificationActivity field that was
        /// never set, such as NotificationSummary.NotificationActivity.
        /// </summary>
        UserInviteAccepted,
        TeamCreate,
        TeamDelete,
        UserCreate,
        UserUpdate,
        UserDelete,
        UserFollow,
        ServiceFollow,
        UserLike,
        UserPostCommentCreate,
        AssetPostCommentCreate,
        AssetPostCommentUpdate,
        AssetPostCommentDelete,
        ServicePostCommentCreate,
        ServicePostCommentUpdate,
        ServicePostCommentDelete,
        AssetMentionUpdate,
        ServiceMentionUpdate,
        AssetPostUpdate,
        /// <summary>
        /// ServicePostUpdate has the value 19; the described kinds run on from AcceptInvite at 20
        /// to FollowingAssetUpdates at 38.
        /// </summary>
        ServicePostUpdate,
        // The kinds of activity a user chooses to be e-mailed about (NotificationConfig); each
        // description is the setting's label.
        [Description("Accepts your Newsfeed invitation")]
        AcceptInvite,
        [Description("Follows you")]
        FollowUser,
        [Description("Follows an asset you own")]
        FollowOwnedAsset,
        [Description("Posts on your Wall")]
        PostWall,
        [Description("Comments on a post on your wall")]
        CommentWall,
        [Description("Posts on the Wall of an asset you own")]
        OwnedAssetPost,
        [Description("Comments on a post on the Wall of an asset you own")]
        OwnedAssetComment,
        /// <summary>
        /// Its matching NotificationConfig flag is named CommentOnYourPost, so code that pairs
        /// members with flags by name must map this pair by hand.
        /// </summary>
        [Description("Comments on your post")]
        CommentOnMyPost,
        [Description("Comments after you on a story")]
        CommentAfter,
        [Description("Comments on a story you like")]
        CommentOnLikedStory,
        [Description("Comments on a story you have bookmarked")]
        CommentOnBookmarkStory,
        [Description("Likes your post or comment")]
        Likes,
        [Description("Mentions you in a post or comment")]
        Mentions,
        [Description("Mentions an asset you own in a post or comment")]
        MentionsOwnedAsset,
        /// <summary>
        /// Its matching NotificationConfig flag is named CommentsAfterMentions, with an extra "s".
        /// </summary>
        [Description("Comments on a story you were mentioned in")]
        CommentAfterMentions,
        [Description("Posts a status update for an asset you own")]
        OwnedAppUpdate,
        [Description("Updates a story you have bookmarked")]
        BookmarkedStoryAppUpdate,
        [Description("Profile changes for coworkers you follow")]
        FollowingUserUpdates,
        [Description("Profile changes for Applications or Servers you follow")]
        FollowingAssetUpdates
    }
}

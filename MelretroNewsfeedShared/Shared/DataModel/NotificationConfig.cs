using System;
using System.Collections.Generic;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// Which notification e-mails a user gets: Enabled turns them all on or off, each other flag one
    /// kind of activity (see NotificationActivity), and IgnoredAssets lists the applications whose
    /// notifications the user does not want.
    /// </summary>
    [Serializable]
    public class NotificationConfig
    {
        public NotificationConfig()
        {
            IgnoredAssets = new List<int>();
        }

        public int UserId { get; set; }
        public bool Enabled { get; set; }
        public bool AcceptInvite { get; set; }
        public bool FollowUser { get; set; }
        public bool FollowOwnedAsset { get; set; }
        public bool PostWall { get; set; }
        public bool CommentWall { get; set; }
        public bool OwnedAssetPost { get; set; }
        public bool OwnedAssetComment { get; set; }
        public bool CommentOnYourPost { get; set; }
        public bool CommentAfter { get; set; }
        public bool CommentOnLikedStory { get; set; }
        public bool CommentOnBookmarkStory { get; set; }
        public bool Likes { get; set; }
        public bool Mentions { get; set; }
        public bool MentionsOwnedAsset { get; set; }
        public bool CommentsAfterMentions { get; set; }
        public bool OwnedAppUpdate { get; set; }
        public bool BookmarkedStoryAppUpdate { get; set; }
        public bool FollowingUserUpdates { get; set; }
        public bool FollowingAssetUpdates { get; set; }
        public bool PulseProductNews { get; set; }
        public List<int> IgnoredAssets { get; set; }
    }
}

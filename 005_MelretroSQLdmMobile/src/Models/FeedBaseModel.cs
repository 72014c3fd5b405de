/*
 * View models for the news feed and asset dashboard: asset status groupings and entries, posts
 * with lazily built captions, directory entries with display labels, an equality comparer that
 * matches assets by id, and the abstract base for feed pages holding comments, stories and a
 * more-items flag. PostModel caches its caption and age strings in private fields on first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Melretro.SQLdm.Mobile.Helpers;
using System.Collections;
using Melretro.Newsfeed.Core.DataModel;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.SQLdm.Mobile.Models
{
    /// <summary>
    /// Groups asset entries under one status, which may be null.
    /// </summary>
    public class AssetStatusGrouping
    {
        public AssetStatus? Status { get; set; }
        public List<AssetStatusInfo> AssetStatusInfos { get; set; }
    }

    public class AssetStatusInfo
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public DateTime? LastUpdate { get; set; }
        /// <summary>
        /// Empty when LastUpdate is missing; otherwise the value is converted with
        /// Utility.ToClientLocalTime and formatted.
        /// </summary>
        public string LastUpdateParsed { get
        {
            if (!LastUpdate.HasValue)
                return string.Empty;
            return Utility.ToClientLocalTime(LastUpdate.Value).ToString("MMM d yyyy H:mm:ss");
        } }
        /// <summary>
        /// Measured against the current UTC time; empty when LastUpdate is missing.
        /// </summary>
        public string Age { get
        {
            if (!LastUpdate.HasValue)
                return string.Empty;
            return Utility.RefreshDisplayTime(LastUpdate.Value, DateTime.UtcNow); 
        } }
        public AssetStatus? Status { get; set; }
        public AssetStatus? GroupingStatus { get; set; }
        public string[] Alerts { get; set; }
        public int? ApplicationId { get; set; }
        public int AssetId { get; set; }
        public int ApplicationAssetId { get; set; }
    }

    public class PostModel
    {
        #region Fields

        /// <summary>
        /// Caches for Age, CommentCaption and UpdateCaption; each is filled on first read and then
        /// reused, so later changes to Posted or to the counts are not reflected.
        /// </summary>
        private string ageText = null;
        private string commentCaption = null;
        private string updateCaption = null;

        #endregion

        #region Public Properties

        public int PostId { get; set; }
        public int CommentId { get; set; }
        public int FromId { get; set; }
        public string FromName { get; set; }
        public int ToId { get; set; }
        public string ToName { get; set; }
        public string Text { get; set; }
        public DateTime Posted { get; set; }
        public string PostedParsed
        {
            get
            {
                // Formats Posted directly, without the client-local conversion applied to the
                // current time in Age.
                return Posted.ToString("MMM d yyyy H:mm:ss");
            }
        }
        public int NumberOfComments { get; set; }
        public string CommentCaption
        {
            get
            {
                // 0 comments gives "Comment", 1 gives "1 Comment" and 3 gives "3 Comments".
                if (string.IsNullOrEmpty(commentCaption))
                {
                    if (NumberOfComments == 0)
                    {
                        commentCaption = "Comment";
                    }
                    else
                    {
                        commentCaption = NumberOfComments.ToString() + " " + (NumberOfComments == 1 ? "Comment" : "Comments");
                    }
                }
                return commentCaption;
            }
        }
        public int NumberOfUpdates { get; set; }
        public string UpdateCaption
        {
            get
            {
                // Same pattern as CommentCaption: 0 gives "Update" and 2 gives "2 Updates".
                if (string.IsNullOrEmpty(updateCaption))
                {
                    if (NumberOfUpdates == 0)
                    {
                        updateCaption = "Update";
                    }
                    else
                    {
                        updateCaption = NumberOfUpdates.ToString() + " " + (NumberOfUpdates == 1 ? "Update" : "Updates");
                    }
                }
                return updateCaption;
            }
        }        
        public string Age
        {
            get
            {
                if (string.IsNullOrEmpty(ageText))
                {
                    // Passes Posted together with the current UTC time converted by
                    // Utility.ToClientLocalTime, unlike AssetStatusInfo.Age, which passes raw UTC.
                    ageText = Newsfeed.Shared.Utility.DisplayTime(Posted, Utility.ToClientLocalTime(DateTime.UtcNow));
                }
                return ageText;
            }
        }
        public string LikeHtml { get; set; }
        public string FollowHtml { get; set; }
        public bool IsLikable { get; set; }
        public bool IsLiked { get; set; }
        public bool IsFollowable { get; set; }
        public bool IsFollowed { get; set; }
        public bool IsDeletable { get; set; }
        public ViewType ViewType { get; set; }
        public Newsfeed.Shared.DataModel.ActivityType Activity { get; set; }
        public PostType PostType { get; set; }
        public string ImportanceImage { get; set; }
        public bool IsUserPost { get; set; }
        public int FromImageId { get; set; }

        #endregion
    }    

    public class DirectoryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Display names include a trailing colon and space, so views that use them as labels need
        /// no separator of their own.
        /// </summary>
        [Display(Name = "Profile Name: ")]
        public string ShortName { get; set; }
        [Display(Name = "Title: ")]
        public string Title { get; set; }
        [Display(Name = "Mobile Number: ")]
        public string MobileNumber { get; set; }
        [Display(Name = "Work Number: ")]
        public string WorkNumber { get; set; }
        [Display(Name = "Email Address: ")]
        public string EmailAddress { get; set; }
        public Newsfeed.Shared.DataModel.DirectoryObjectType DirectoryObjectType { get; set; }
        [Display(Name = "Type: ")]
        public Newsfeed.Shared.DataModel.AssetType AssetType { get; set; }
        [Display(Name = "Type: ")]
        public string ApplicationType { get; set; }
        [Display(Name = "Endpoint: ")]
        public Uri EndPoint { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsFollowed { get; set; }
        public bool IsFollowable { get; set; }
        public string FollowHtml { get; set; }
        public int ApplicationId { get; set; }
        public DirectoryModel Owner { get; set; }
        public int ImageId { get; set; }
    }

    /// <summary>
    /// Treats two entries as equal when their AssetId matches and ignores every other field, so
    /// Distinct or a HashSet with this comparer keeps one entry per asset.
    /// </summary>
    public class AssetStatusInfoComparer : IEqualityComparer<AssetStatusInfo>
    {
        public bool Equals(AssetStatusInfo x, AssetStatusInfo y)
        {
            return x.AssetId == y.AssetId;
        }

        public int GetHashCode(AssetStatusInfo obj)
        {
            return obj.AssetId.GetHashCode();
        }
    }


    /// <summary>
    /// Holds the comments and stories of a feed page plus the MoreFeed flag for every feed model
    /// that derives from it.
    /// </summary>
    public abstract class FeedBaseModel : BaseModel
    {
        #region Public Properties

        public int Id { get; set; }

        public List<PostModel> Comments { get; set; }

        public List<PostModel> Stories { get; set; }

        public bool MoreFeed { get; set; }
        
        #endregion
    }
}

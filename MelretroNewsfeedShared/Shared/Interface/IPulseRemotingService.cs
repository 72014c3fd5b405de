using System;
using System.Collections.Generic;
using System.Security.Principal;
using Melretro.Newsfeed.Core.Interface;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Shared.Interface
{
    /// <summary>
    /// The Newsfeed platform service its clients (SQLdm Mobile) call over .NET Remoting, at
    /// &lt;endpoint&gt;/Melretro.Newsfeed.Shared.Interface.IPulseRemotingService. A generic type argument
    /// names the class the caller wants back. Where a call takes "demo", true means the SQLdm Mobile
    /// demo: the service answers as it would but keeps nothing.
    /// </summary>
    public interface IPulseRemotingService : IServiceBase
    {
        #region Users and log on

        /// <summary>The RSA public key (XML) clients encrypt passwords with (Security.ClientEncryption).</summary>
        string GetServicePublicKey();

        /// <summary>The user whose e-mail address is the name, or null.</summary>
        T GetUser<T>(string name) where T : User, new();

        /// <summary>
        /// Checks the password (encrypted with the service's public key) of the user the name (e-mail
        /// address) names. Returns a Security.PulsePrincipal; throws
        /// System.Security.Authentication.AuthenticationException when the user or password is wrong.
        /// </summary>
        IPrincipal AuthenticateUser(string name, byte[] encryptedPassword);

        /// <summary>
        /// Creates a user (Name = e-mail address, ShortName = profile name, with the profile fields)
        /// whose account at the authentication provider is accountName and whose password is the
        /// encrypted one (encrypted with the service's public key); the user then logs on with the
        /// e-mail address and that password. Throws ArgumentException when the e-mail address or the
        /// profile name is already in use. Returns the new user, with its id.
        /// </summary>
        User SignUpUser(User user, string accountName, byte[] encryptedPassword);

        /// <summary>Who to ask for help: the Newsfeed administrator.</summary>
        T GetPulseAdminInfo<T>() where T : AdminInfo, new();

        #endregion

        #region Directory

        /// <summary>One object, or null. With onlyEnabled set, disabled users are left out.</summary>
        IDirectoryObject GetDirectoryObject(int id, bool onlyEnabled);

        /// <summary>The object whose profile name is shortName, or null.</summary>
        IDirectoryObject GetDirectoryObject(bool onlyEnabled, string shortName);

        /// <summary>The objects with the ids (unknown ids are left out).</summary>
        IDirectoryObject[] GetDirectoryObject(int[] ids, bool onlyEnabled);

        /// <summary>One object with its social links, or null.</summary>
        IDirectoryObjectEx GetDirectoryObjectEx(int id, bool onlyEnabled);

        /// <summary>The object whose name (e-mail address, instance name) is the name, or null.</summary>
        IDirectoryObjectEx GetDirectoryObjectEx(string name, bool onlyEnabled);

        /// <summary>
        /// Directory objects of a type (all types when null) whose name, alias or profile name matches
        /// the SQL LIKE pattern (all when null), made by TFactory, ordered by alias; one page of pageSize
        /// when both are given (page 1 is the first), with more set when another page follows.
        /// </summary>
        List<IDirectoryObject> GetDirectory<TFactory>(int? userId, DirectoryObjectType? objectType, string searchPattern, int? page, int? pageSize, out bool more)
            where TFactory : IDirectoryObjectFactory, new();

        /// <summary>The same, for a section of the directory (e.g. all applications).</summary>
        List<IDirectoryObject> GetDirectory<TFactory>(int? userId, DirectoryType directoryType, string searchPattern, int? page, int? pageSize, out bool more)
            where TFactory : IDirectoryObjectFactory, new();

        /// <summary>An object's image; more is false once the whole image is returned.</summary>
        ImageData GetImage(int objectId, ref bool more);

        /// <summary>An image by its id; more is false once the whole image is returned.</summary>
        ImageData GetImageId(int imageId, ref bool more);

        /// <summary>The assets (of one application, or of all) the user may reach, with the user's rights.</summary>
        List<ApplicationAsset> GetApplicationAssets(int userId, int? applicationId);

        #endregion

        #region Favourites and following

        List<T> GetFavorites<T>(int userId) where T : Favorite, new();

        T AddFavorite<T>(int userId, int objectId) where T : Favorite, new();

        void DeleteFavorite(int userId, int objectId);

        List<T> GetFollowings<T>(int userId) where T : Following, new();

        /// <summary>The user follows the object; returns the object's followers.</summary>
        List<T> AddFollowing<T>(int userId, int objectId, bool demo) where T : Follower, new();

        /// <summary>The user follows each object; returns the followers of the last.</summary>
        List<T> AddFollowing<T>(int userId, IEnumerable<int> objectIds, bool demo) where T : Follower, new();

        /// <summary>The user stops following the object; returns the object's followers.</summary>
        List<T> DeleteFollowing<T>(int userId, int objectId, bool demo) where T : Follower, new();

        #endregion

        #region Stories

        /// <summary>
        /// The first page of the user's feed (stories to and from what the user follows, and the
        /// user's own): cursor gets the ids of up to cursorSize stories, newest first, and asOfDate
        /// the time of that snapshot; commentCount latest comments come with each story.
        /// </summary>
        List<Story> GetMostRecentNews(int userId, int pageSize, int cursorSize, int commentCount, MostRecentFilter filter, ref int[] cursor, ref DateTime asOfDate);

        /// <summary>The first page of the stories the user bookmarked, as GetMostRecentNews.</summary>
        List<Story> GetBookmarkedStories(int userId, int pageSize, int cursorSize, int commentCount, StoryOrder order, ref int[] cursor, ref DateTime asOfDate);

        /// <summary>The first page of an object's wall (stories to or from it) as the reading user sees it.</summary>
        List<Story> GetWall(int userId, int objectId, int pageSize, int cursorSize, int commentCount, StoryOrder order, WallFilter filter, ref int[] cursor, ref DateTime asOfDate);

        /// <summary>The first page of the user's feed ordered by activity (comments and likes), most first.</summary>
        List<Story> GetTopNews(int userId, int pageSize, int cursorSize, int commentCount, ref int[] cursor);

        /// <summary>
        /// The stories with the ids (a later page of the cursor of objectId's feed or wall), as they were
        /// at asOfDate; the comments with ids in excludedCommentIds are left out.
        /// </summary>
        List<Story> GetStorySummaries(int objectId, int[] postIds, int commentCount, int[] excludedCommentIds, DateTime asOfDate);

        /// <summary>A story with its first pageSize entries of the filter's kind; more when others follow.</summary>
        Story GetStory(int userId, int postId, int pageSize, ActivityFilter filter, out bool more);

        /// <summary>The pageSize entries of the story that follow the entry lastCommentId.</summary>
        List<StoryComment> GetStoryComments(int lastCommentId, int pageSize, ActivityFilter filter, ref bool more);

        Story AddPost(Post post, bool demo);

        /// <summary>Throws Database.DatabaseException number 547 when the story no longer exists.</summary>
        StoryComment AddComment(Comment comment, bool demo);

        /// <summary>Deletes a story entry (the story itself when it is its opening post).</summary>
        void DeleteComment(int commentId);

        /// <summary>The user likes the entry; returns the ids of the users who like it.</summary>
        int[] LikeComment(int userId, int commentId, bool demo);

        /// <summary>The user no longer likes the entry; returns the ids of the users who like it.</summary>
        int[] ResetLikeComment(int userId, int commentId);

        /// <summary>The user follows the story; returns the ids of its followers.</summary>
        int[] FollowStory(int userId, int storyId, bool demo);

        int[] UnfollowStory(int userId, int storyId, bool demo);

        void AddBookmark(int userId, int storyId);

        void DeleteBookmark(int userId, int storyId);

        /// <summary>The user's notifications, grouped by day in the user's time zone.</summary>
        List<NotificationSummaryGroup> GetNotifications(int userId, TimeSpan clientUtcOffsetTimeSpan);

        #endregion

        #region Notification settings

        /// <summary>
        /// The user's notification e-mail settings: the stored ones, or the defaults (all on, product
        /// news off) until the user saves some; null when no user has the id.
        /// </summary>
        NotificationConfig GetUserNotificationSettings(int userId);

        /// <summary>Stores the user's notification e-mail settings; throws ArgumentException for an unknown user.</summary>
        void UpdateUserNotificationSettings(int userId, NotificationConfig config);

        /// <summary>Whether a notification server (SMTP) is set up, so that notification e-mails can be sent.</summary>
        bool IsSmtpConfigured();

        #endregion

        #region Applications

        /// <summary>
        /// Runs a command (e.g. "get-serverstatus") on the application (the monitoring server) and
        /// returns its answer: a DataSet, a DataTable, an object[] or a value, as the command gives.
        /// </summary>
        object ApplicationExecute(int applicationId, string function, params object[] args);

        #endregion
    }
}

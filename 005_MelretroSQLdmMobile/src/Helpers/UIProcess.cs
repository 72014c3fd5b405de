/*
 * Connects the mobile web pages to a remote news service reached through a broker. Each method
 * either calls IPulseRemotingService directly for users, stories, comments, favorites and the
 * directory, or runs a named command on a monitored application server through
 * ExecuteApplicationCommand, which waits with a timeout. Server data (overview, alerts, metrics,
 * agent jobs, sessions, databases, query templates, user permissions) is kept in the ASP.NET cache
 * under keys built from a prefix plus ids. Each such entry is filled under a per-key monitor from
 * GetSyncObject, with a second cache read inside the lock. Four static concurrent dictionaries are
 * shared by all requests: server statuses written by the background loop started in
 * MyServersRefreshProcess, directory object names, SQL Server versions and the lock objects
 * themselves. Per-user values such as the feed cursor and current user id come from
 * SessionHandler, so most methods need a logged-on session and a current HttpContext.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Caching;
using Elmah;
using Melretro.Newsfeed.Core.Interface;
using Melretro.Newsfeed.Core.Utility;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.Newsfeed.Shared.Interface;
using Melretro.Newsfeed.Shared.Security;
using Melretro.SQLdm.Mobile.Models;
using Melretro.SQLdm.Mobile.Properties;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Broker = Melretro.Newsfeed.Core.Remoting.Broker;
using Utility = Melretro.Newsfeed.Core.Utility.Utility;

namespace Melretro.SQLdm.Mobile.Helpers
{
    /// <summary>
    /// Everything here is static, so all requests and users of the web application share the same
    /// fields. Per-user separation comes only from SessionHandler values and from cache keys that
    /// include the user id.
    /// </summary>
    public static class UIProcess
    {
        #region Private Antecdents

        #region Constants

        /// <summary>
        /// Delegate for story retrieval.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="feedView">The feed view.</param>
        /// <param name="wallView">The wall view.</param>
        /// <param name="storyCursorList">The story cursor list.</param>
        /// <param name="asOfDate">As of date.</param>
        /// <returns></returns>
        internal delegate List<Story> GetStoriesFunc(int id, FeedView feedView, WallView wallView, out int[] storyCursorList, out DateTime asOfDate);

        #region SQL Server Versions

        /// <summary>
        /// GetSQLServerVersion matches these as substrings of the overview's "Version" property. A
        /// version string containing neither of them maps to SQL2008.
        /// </summary>
        private const string STRSQLSERVER2005 = "SQL Server 2005";
        private const string STRSQLSERVER2000 = "SQL Server 2000";

        #endregion

        #region Application Commands

        /// <summary>
        /// Names of commands run on an application server. Most go through
        /// ExecuteApplicationCommand; the status command is run directly by
        /// GetAssetStatusInfoFromApplication. Some other commands further down are passed as
        /// literal strings instead of constants.
        /// </summary>
        private const string GETSERVERSTATUSCOMMAND = "get-serverstatus";
        private const string GETASSETOVERVIEWCOMMAND = "get-serveroverview";
        private const string GETASSETACTIVEALERTSCOMMAND = "get-activealerts";
        private const string GETASSETMETRICHISTORYCOMMAND = "get-metrichistory";

        private const string GETASSETJOBSCOMMAND = "get-jobs";
        private const string GETASSETJOBHISTORYCOMMAND = "get-jobhistory";

        private const string SENDREFRESHALERTSCOMMAND = "send-scheduledrefresh";

        private const string SENDKILLSESSIONCOMMAND = "send-killsession";

        private const string SENDSTARTAGENTCOMMAND = "send-startagent";
        private const string SENDSTOPAGENTCOMMAND = "send-stopagent";

        private const string SENDSTARTJOBCOMMAND = "send-jobstart";
        private const string SENDSTOPJOBCOMMAND = "send-jobstop";

        /// <summary>
        /// RunQuery sends this once per parsed batch and reads the returned object array by
        /// position.
        /// </summary>
        private const string ADHOCQUERYCOMMAND = "send-adhocquery";

        #endregion

        #region Cache Keys

        /// <summary>
        /// Prefixes for keys in the ASP.NET cache. Most keys append "|applicationId|assetId".
        /// RemoveCacheItems and GetCacheItemsByKeyPrefix find keys with StartsWith on these
        /// prefixes, so a new key must not begin with another key's prefix by accident.
        /// </summary>
        private const string ASSETINFOKEY = "AssetInfo";
        private const string ALERTKEY = "AssetAlert";
        private const string ASSETMETRICCONFIGKEY = "AssetMetricConfig";
        private const string ASSETMETRICKEY = "AssetMetric";
        private const string ASSETAGENTINFOKEY = "AssetAgentInfo";
        private const string ASSETSESSIONINFOKEY = "AssetSessionInfo";
        private const string ASSETDATABASEINFOKEY = "AssetDatabaseInfo";
        private const string ASSETDATABASEFILESINFOKEY = "AssetDatabaseFilesInfo";

        /// <summary>
        /// Keyed by user id, with no application or asset part, so each user has one permission
        /// list.
        /// </summary>
        private const string ASSETSFORUSERKEY = "AssetsForUser";
        private const string QUERYTEMPLATESKEY = "QueryTemplates";

        /// <summary>
        /// Both last-run keys end in the current user id, so each user sees only their own last
        /// query and results.
        /// </summary>
        private const string LASTRUNQUERYKEY = "LastRunQuery";
        private const string LASTRUNQUERYRESULTSKEY = "LastRunQueryResults";

        private const string DISKSKEY = "Disks";

        #endregion

        #region SQL Errors
        /// <summary>
        /// SQL Server error number for a statement that conflicts with a constraint. AddComment
        /// turns it into StoryHasBeenDeleted.
        /// </summary>
        private const int INVALIDFOREIGNKEY = 547;
        #endregion

        #region Session State Items

        /// <summary>
        /// Despite the region name, this is a static field shared by every session.
        /// GetQueryTemplates reloads it from the cache. GetQueryText, SaveQueryTemplate,
        /// SaveQueryTemplateAs and DeleteQueryTemplate read or change it in place and then reinsert
        /// it into the cache. It is null until GetQueryTemplates has run at least once.
        /// </summary>
        private static List<QueryTemplate> queryTemplates;

        #endregion
        #endregion

        #region Caches

        /// <summary>
        /// Latest status per asset id. The background loop in MyServersRefreshProcess writes it.
        /// The dashboard, My Servers and GetAssetOverview's maintenance check read it. An
        /// application's entries are dropped when that application stops reporting an asset or
        /// fails to answer.
        /// </summary>
        private static readonly ConcurrentDictionary<int, AssetStatusInfo> assetStatusInfos = new ConcurrentDictionary<int, AssetStatusInfo>();
        /// <summary>
        /// Names keyed by directory object id. CacheDirectoryObjectName fills it whenever a
        /// directory object is fetched, and GetObjectName and GetDirectoryObjectId look here before
        /// calling the service. Entries are only added or replaced, never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<int, Names> objectNames = new ConcurrentDictionary<int, Names>();
        /// <summary>
        /// Filled once per asset by GetSQLServerVersion and kept for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<int, SQLServerVersion> assetSQLServerVersions = new ConcurrentDictionary<int, SQLServerVersion>();
        /// <summary>
        /// Lock objects keyed by the string GetSyncObject builds. They accumulate and are never
        /// removed.
        /// </summary>
        private static readonly ConcurrentDictionary<String, Object> syncObjects = new ConcurrentDictionary<String, Object>();

        #endregion

        #endregion
        #region Internal Methods

        #region Favorites

        /// <summary>
        /// Gets the favorites.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        internal static List<Favorite> GetFavorites(int userId)
        {
            // The empty list is only an initial value; whatever the service returns replaces it
            // and is handed to the caller as is.
            List<Favorite> favorites = new List<Favorite>();

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            favorites = service.GetFavorites<Favorite>(userId: userId);

            return favorites;
        }

        /// <summary>
        /// Same shape as GetFavorites, for the objects the user follows. GetMyServersList merges
        /// the two lists.
        /// </summary>
        internal static List<Following> GetFollowing(int userId)
        {
            List<Following> followings = new List<Following>();

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            followings = service.GetFollowings<Following>(userId: userId);

            return followings;
        }
        #endregion

        #region Login
        /// <summary>
        /// Gets the admin info from the Pulse DB.
        /// </summary>
        /// <returns></returns>
        internal static AdminInfo GetPulseAdminInfo()
        {
            // Reads the admin record through the same service reference as every other call.
            AdminInfo retVal = null;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            retVal = service.GetPulseAdminInfo<AdminInfo>();

            return retVal;
        }

        /// <summary>
        /// Validates the user.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        internal static ValidateUserResult ValidateUser(LogOnModel model)
        {
            // The result starts as Success and is downgraded. No user record, or a rejected
            // password, gives NoNewsServiceAccount. A disabled record gives
            // NewsServiceAccountDisabled. A BrokerException from any call in the block gives
            // TestConnectionFailed.
            ValidateUserResult result = ValidateUserResult.Success;

            // Only BrokerException is caught here. Other exceptions, including the
            // ArgumentOutOfRangeException thrown below for a principal of the wrong type, reach
            // the caller.
            try
            {
                IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
                User user = service.GetUser<User>(model.Name);
                if (user == null)
                {
                    result = ValidateUserResult.NoNewsServiceAccount;
                }
                else if (user.IsDisabled)
                {
                    result = ValidateUserResult.NewsServiceAccountDisabled;
                }
                else
                {
                    // Encrypt first asks the service for its public key, so a log-on makes one
                    // more service call before AuthenticateUser.
                    IPrincipal principal = null;
                    // No principal means the name and password were not accepted. A principal of
                    // the wrong type is rejected.
                    principal = service.AuthenticateUser(model.Name, Encrypt(ApplicationType.NewsService, model.Password));
                    if (principal == null)
                    {
                        return ValidateUserResult.NoNewsServiceAccount;
                    }
                    if (!(principal is PulsePrincipal))
                    {
                        throw new ArgumentOutOfRangeException("'CurrentPrincipal' must be of type 'PulsePrincipal'.");
                    }

                    // The session is written only after every check has passed, so a failed log-on
                    // leaves the previous session values in place.
                    SessionHandler.CurrentUserName = model.Name;
                    SessionHandler.CurrentPrincipal = principal;
                }
            }
            catch (Melretro.Newsfeed.Core.Remoting.BrokerException)
            {
                result = ValidateUserResult.TestConnectionFailed;
            }

            return result;
        }        

        /// <summary>
        /// Signs up a new user whose account at the authentication provider is the SQLdm user id and
        /// logs the user on. The e-mail address and the profile name must not be in use.
        /// </summary>
        /// <param name="model">The model.</param>
        internal static void SignUpUser(SignupModel model)
        {
            // GetDirectoryObjectId checks the local name cache and then the service. It returns
            // null only when neither knows the e-mail address, so a name known to either is
            // refused.
            if (GetDirectoryObjectId(model.Name).HasValue)
            {
                throw new UIProcessException(UIProcessExceptionType.EmailAddressAlreadyInUse, "The email address is already registered.");
            }
            // The short-name lookup returns null when no object has that profile name. A found
            // object is also stored in the name cache as a side effect.
            if (GetDirectoryObject(model.ShortName) != null)
            {
                throw new UIProcessException(UIProcessExceptionType.ProfileNameAlreadyInUse, "Profile name is already in use.");
            }

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            // The SQLdm password is encrypted once. The same bytes are used for the sign-up and
            // for the log-on that follows it.
            byte[] password = Encrypt(ApplicationType.NewsService, model.SQLdmPassword);
            User user = new User { Name = model.Name, ShortName = model.ShortName, FirstName = model.FirstName, LastName = model.LastName, Title = model.Title, MobilePhone = model.MobilePhone, WorkPhone = model.WorkPhone };
            service.SignUpUser(user, model.SQLdmUserId, password);

            // Sign-up ends with the new user logged on in this session, in the same way as a
            // successful ValidateUser.
            SessionHandler.CurrentUserName = model.Name;
            SessionHandler.CurrentPrincipal = service.AuthenticateUser(model.Name, password);
        }
        #endregion

        #region Image
        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="imageId">The image identifier.</param>
        /// <returns></returns>
        internal static ImageData GetImage(int? objectId = null, int? imageId = null)
        {
            // At least one id is required. Calling with neither throws before any service call.
            if (objectId == null && imageId == null)
            {
                throw new ArgumentNullException();
            }
            // The negative-id check comes before the objectId check. A negative imageId therefore
            // selects a built-in image even when objectId is also given, and never reaches the
            // service.
            if (imageId != null && imageId.Value < 0)
            {
                return GetEggImage(imageId.Value);
            }

            ImageData imageData = null;

            // A BrokerException is swallowed and the method returns null, so callers must handle a
            // missing image.
            try
            {
                IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
                // The service needs more by ref; its value is not read afterwards.
                bool more = true;
                imageData = (objectId != null)
                    ? service.GetImage(objectId.Value, ref more)
                    : service.GetImageId(imageId.Value, ref more);
            }
            catch (Melretro.Newsfeed.Core.Remoting.BrokerException)
            {
            }

            return imageData;
        }

        /// <summary>
        /// Gets the egg image.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns></returns>
        private static ImageData GetEggImage(int imageId)
        {
            ImageData image = new ImageData();

            Image snap = null;

            using (MemoryStream stream = new MemoryStream())
            {
                // Each id from -1 to -17 selects its own embedded resource image, and any other id
                // falls to the default image in the last branch. The chosen image is encoded as
                // PNG into the memory stream. ToArray copies the bytes out, so the returned data
                // does not depend on the stream after the using block disposes it.
                if (imageId == -1)
                {
                    snap = Properties.Resources.quentin;
                }
                else if (imageId == -2)
                {
                    snap = Properties.Resources.marc;
                }
                else if (imageId == -3)
                {
                    snap = Properties.Resources.vicky;
                }
                else if (imageId == -4)
                {
                    snap = Properties.Resources.heather;
                }
                else if (imageId == -5)
                {
                    snap = Properties.Resources.kurt;
                }
                else if (imageId == -6)
                {
                    snap = Properties.Resources.mike;
                }
                else if (imageId == -7)
                {
                    snap = Properties.Resources.marius;
                }
                else if (imageId == -8)
                {
                    snap = Properties.Resources.trent;
                }
                else if (imageId == -9)
                {
                    snap = Properties.Resources.jason;
                }
                else if (imageId == -10)
                {
                    snap = Properties.Resources.aneesa;
                }
                else if (imageId == -11)
                {
                    snap = Properties.Resources.claudia;
                }
                else if (imageId == -12)
                {
                    snap = Properties.Resources.barry;
                }
                else if (imageId == -13)
                {
                    snap = Properties.Resources.harris;
                }
                else if (imageId == -14)
                {
                    snap = Properties.Resources.user3;
                }
                else if (imageId == -15)
                {
                    snap = Properties.Resources.nadja;
                }
                else if (imageId == -16)
                {
                    snap = Properties.Resources.john;
                }
                else if (imageId == -17)
                {
                    snap = Properties.Resources.clay;
                }
                else
                {
                    snap = Properties.Resources.user1;
                }

                image.ImageType = ImageType.Egg;
                image.ImageId = imageId;
                snap.Save(stream, ImageFormat.Png);
                image.Data = stream.ToArray();

                return image;
            }
        }
        #endregion

        #region Stories and Meat Popsicles
        /// <summary>
        /// Gets the stories.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="feedView">The feed view.</param>
        /// <param name="wallView">The wall view.</param>
        /// <param name="lastPostId">The last post id.</param>
        /// <param name="getStoriesFunc">The get stories func.</param>
        /// <param name="more">if set to <c>true</c> [more].</param>
        /// <returns></returns>
        internal static List<Story> GetStories(int objectId, FeedView feedView, WallView wallView, int? lastPostId, GetStoriesFunc getStoriesFunc, out bool more)
        {
            List<Story> stories = null;
            bool hasMoreStories = false;
            int[] cursor;

            // With no lastPostId this is the first page. The supplied delegate, such as
            // GetMostRecentNewsNext, GetBookmarkedStories, GetWall or GetTopNews, returns the
            // first stories together with the full cursor of post ids and an as-of date, and both
            // are saved in the session. Later pages read that cursor back instead of running the
            // feed query again.
            if (lastPostId == null)
            {
                DateTime asOfDate;
                stories = getStoriesFunc(objectId, feedView, wallView, out cursor, out asOfDate);
                SessionHandler.FeedCursor = cursor;
                SessionHandler.AsOfDate = asOfDate;
            }
            else
            {
                cursor = SessionHandler.FeedCursor;
                // Finds the last post already shown and takes up to FeedPageSize ids after it.
                // Example: cursor {50, 40, 30, 20, 10}, lastPostId 40 and page size 2 give {30,
                // 20}. If lastPostId is not in the cursor, IndexOf returns -1 and the page starts
                // again at the first id.
                int currentIndex = Array.IndexOf(cursor, lastPostId.Value);
                int[] subset = cursor.Select((id, index) => new { Id = id, Index = index }).Where(x => x.Index > currentIndex).Take(Settings.Default.FeedPageSize).Select(x => x.Id).ToArray();
                IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
                // Summaries are fetched for exactly the ids in the subset, using the as-of date
                // saved with the first page.
                stories = service.GetStorySummaries(objectId, subset, 0, new int[] {}, SessionHandler.AsOfDate);
            }

            // More pages exist when the page is not empty and its last story is not the cursor's
            // last id. Example: with cursor {50, 40, 30}, a page ending at 30 gives false and a
            // page ending at 40 gives true. An empty page gives false.
            hasMoreStories = ((stories.Count > 0) && (stories[stories.Count - 1].PostId != cursor[cursor.GetUpperBound(0)]));
            more = hasMoreStories;

            return stories;
        }

        /// <summary>
        /// Matches GetStoriesFunc. The cursor starts as an empty array and the date as
        /// DateTime.MaxValue, and the service fills both by ref. The feed view is turned into a
        /// MostRecentFilter, and the page size and cursor size settings are sent with it.
        /// </summary>
        internal static List<Story> GetMostRecentNewsNext(int id, FeedView feedView, WallView wallView, out int[] storyCursorList, out DateTime asOfDate)
        {
            List<Story> stories = null;
            int[] cursorList = new int[] {};
            DateTime dateTime = DateTime.MaxValue;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            stories = service.GetMostRecentNews(id, Settings.Default.FeedPageSize, Settings.Default.FeedCursorSize, 0, feedView.TranslateToMostRecentFilter(), ref cursorList, ref dateTime);

            storyCursorList = cursorList;
            asOfDate = dateTime;
            return stories;
        }

        /// <summary>
        /// Same shape as GetMostRecentNewsNext, but the feed view is turned into a StoryOrder by
        /// TranslateToStoryOrder instead of a filter.
        /// </summary>
        internal static List<Story> GetBookmarkedStories(int id, FeedView feedView, WallView wallView, out int[] storyCursorList, out DateTime asOfDate)
        {
            List<Story> stories = null;
            int[] cursorList = new int[] {};
            DateTime dateTime = DateTime.MaxValue;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            stories = service.GetBookmarkedStories(id, Settings.Default.FeedPageSize, Settings.Default.FeedCursorSize, 0, feedView.TranslateToStoryOrder(), ref cursorList, ref dateTime);

            storyCursorList = cursorList;
            asOfDate = dateTime;
            return stories;
        }

        /// <summary>
        /// Also sends the current user's id ahead of id, and turns wallView into a WallFilter. Of
        /// the first-page functions shown, only this one uses wallView.
        /// </summary>
        internal static List<Story> GetWall(int id, FeedView feedView, WallView wallView, out int[] storyCursorList, out DateTime asOfDate)
        {
            List<Story> stories = null;
            int[] cursorList = new int[] {};
            DateTime dateTime = DateTime.MaxValue;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            stories = service.GetWall(SessionHandler.CurrentUserId, id, Settings.Default.FeedPageSize, Settings.Default.FeedCursorSize, 0, feedView.TranslateToStoryOrder(), wallView.TranslateToWallFilter(), ref cursorList, ref dateTime);

            storyCursorList = cursorList;
            asOfDate = dateTime;
            return stories;
        }

        /// <summary>
        /// Ignores feedView and wallView and gets no date from the service. asOfDate is set to
        /// DateTime.MaxValue, and GetStories passes that value to GetStorySummaries for later
        /// pages.
        /// </summary>
        internal static List<Story> GetTopNews(int id, FeedView feedView, WallView wallView, out int[] storyCursorList, out DateTime asOfDate)
        {
            List<Story> stories = null;
            int[] cursorList = new int[] { };

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            stories = service.GetTopNews(id, Settings.Default.FeedPageSize, Settings.Default.FeedCursorSize, 0, ref cursorList);

            storyCursorList = cursorList;
            asOfDate = DateTime.MaxValue;
            return stories;
        }

        /// <summary>
        /// Gets the story.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        internal static Story GetStory(int id)
        {
            // Sends a page size of 0 with the Popsicles filter and discards the more flag. The
            // overload with a filter below is the paged form.
            Story story = null;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            bool morePopsicles = false;
            story = service.GetStory(SessionHandler.CurrentUserId, id, 0, ActivityFilter.Popsicles, out morePopsicles);

            return story;
        }

        /// <summary>
        /// Gets the story.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="more">if set to <c>true</c> [more].</param>
        /// <returns></returns>
        internal static Story GetStory(int id, StoryFilter filter, out bool more)
        {
            // Paged by the StoryPageSize setting. The service reports through more whether the
            // story has further comments or updates beyond this page.
            Story story = null;
            bool hasMorePopsicles = false;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            story = service.GetStory(SessionHandler.CurrentUserId, id, Settings.Default.StoryPageSize, filter.TranslateToActivityFilter(), out hasMorePopsicles);
            more = hasMorePopsicles;

            return story;
        }

        /// <summary>
        /// Gets the story comments.
        /// </summary>
        /// <param name="lastCommentId">The last comment identifier.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="more">if set to <c>true</c> [more].</param>
        /// <returns></returns>
        internal static List<StoryComment> GetStoryComments(int? lastCommentId, StoryFilter filter, out bool more)
        {
            // A null lastCommentId is sent as 0. The page size and the more flag work as in the
            // paged GetStory.
            List<StoryComment> storyComments = new List<StoryComment>();

            bool hasMorePopsicles = false;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            storyComments = service.GetStoryComments(lastCommentId ?? 0, Settings.Default.StoryPageSize, filter.TranslateToActivityFilter(), ref hasMorePopsicles);
            more = hasMorePopsicles;

            return storyComments;
        }

        /// <summary>
        /// Likes the comment.
        /// </summary>
        /// <param name="commentId">The comment identifier.</param>
        /// <returns></returns>
        internal static int[] LikeComment(int commentId)
        {
            // Returns the int array the service reports after the like. The demo-mode flag goes to
            // the service instead of short-circuiting here as AddBookmark does.
            int[] likedUsers = new int[] {};

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            likedUsers = service.LikeComment(SessionHandler.CurrentUserId, commentId, Settings.Default.IsInDemoMode);

            return likedUsers;
        }

        /// <summary>
        /// Unlike LikeComment, no demo-mode flag is sent.
        /// </summary>
        internal static int[] ResetLikeComment(int commentId)
        {
            int[] unlikedUsers = new int[] { };

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            unlikedUsers = service.ResetLikeComment(SessionHandler.CurrentUserId, commentId);

            return unlikedUsers;
        }

        /// <summary>
        /// Adds the specified text as a comment to a story.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="commentText">The comment text.</param>
        internal static StoryComment AddComment(int id, string commentText)
        {
            StoryComment storyComment = null;

            // The comment is stamped with the current session user and with this web server's UTC
            // time, not the client's.
            Comment comment = new Comment
            {
                PostId = id,
                FromUserId = SessionHandler.CurrentUserId,
                Importance = Importance.None,
                Text = commentText,
                UTCPublished = DateTime.UtcNow,
                Vars = null
            };

            try
            {
                IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
                storyComment = service.AddComment(comment, Settings.Default.IsInDemoMode);
            }
            catch (Newsfeed.Shared.Database.DatabaseException de)
            {
                // Error 547 means the insert broke a constraint, and it is reported as
                // StoryHasBeenDeleted. Any other database error is rethrown with throw, which
                // keeps its original stack trace.
                if (de.Number == INVALIDFOREIGNKEY) {
                    throw new UIProcessException(UIProcessExceptionType.StoryHasBeenDeleted, "Story has been deleted.");
                }
                else {
                    throw;     
                }
            }

            return storyComment;
        }

        /// <summary>
        /// Adds the story.
        /// </summary>
        /// <param name="toObjectId">To object identifier.</param>
        /// <param name="postText">The post text.</param>
        /// <returns></returns>
        internal static Story AddPost(int toObjectId, string postText)
        {
            Story story = null;

            // toObjectId goes into ToUserId. Author and time are stamped in the same way as in
            // AddComment.
            Post post = new Post
            {
                FromUserId = SessionHandler.CurrentUserId,
                ToUserId = toObjectId,
                Importance = Importance.None,
                Text = postText,
                UTCPublished = DateTime.UtcNow,
                Vars = null
            };

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            story = service.AddPost(post, Settings.Default.IsInDemoMode);

            return story;
        }

        /// <summary>
        /// Adds the bookmark.
        /// </summary>
        /// <param name="storyId">The story identifier.</param>
        internal static void AddBookmark(int storyId)
        {
            // In demo mode the method returns without contacting the service. Nothing is saved and
            // no error is raised, and the same holds for the other methods that start with this
            // check.
            if (Settings.Default.IsInDemoMode)
            {
                return;
            }

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            service.AddBookmark(SessionHandler.CurrentUserId, storyId);
        }

        /// <summary>
        /// Deletes the bookmark.
        /// </summary>
        /// <param name="storyId">The story identifier.</param>
        internal static void DeleteBookmark(int storyId)
        {
            // Demo mode returns early, as in AddBookmark.
            if (Settings.Default.IsInDemoMode)
            {
                return;
            }

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            service.DeleteBookmark(SessionHandler.CurrentUserId, storyId);
        }

        /// <summary>
        /// Follows the story.
        /// </summary>
        /// <param name="storyId">The story identifier.</param>
        internal static int[] FollowStory(int storyId)
        {
            // Returns the int array the service reports after following. The demo flag goes to the
            // service.
            int[] followingStoryUsers = new int[] {};

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            followingStoryUsers = service.FollowStory(SessionHandler.CurrentUserId, storyId, Settings.Default.IsInDemoMode);

            return followingStoryUsers;
        }

        /// <summary>
        /// Unfollows the story.
        /// </summary>
        /// <param name="storyId">The story identifier.</param>
        internal static int[] UnfollowStory(int storyId)
        {
            int[] followingStoryUsers = new int[] { };

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            followingStoryUsers = service.UnfollowStory(SessionHandler.CurrentUserId, storyId, Settings.Default.IsInDemoMode);

            return followingStoryUsers;
        }

        /// <summary>
        /// Deletes the comment.
        /// </summary>
        /// <param name="commentId">The comment identifier.</param>
        internal static void DeleteComment(int commentId)
        {
            if (Settings.Default.IsInDemoMode)
            {
                return;
            }

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            service.DeleteComment(commentId);
        }
        #endregion

        #region Objects
        /// <summary>
        /// Gets the object by identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        internal static IDirectoryObject GetDirectoryObject(int id)
        {
            // Every fetch also refreshes the name cache that GetObjectName and
            // GetDirectoryObjectId rely on.
            IDirectoryObject directoryObject = null;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            directoryObject = service.GetDirectoryObject(id, false);

            // Unlike the short-name overload, there is no null check before caching. Callers are
            // expected to pass ids the service knows.
            CacheDirectoryObjectName(directoryObject);

            return directoryObject;
        }

        /// <summary>
        /// Gets the object by SQL Server name.
        /// </summary>
        /// <param name="shortName">Short name.</param>
        /// <returns></returns>
        internal static IDirectoryObject GetDirectoryObject(string shortName)
        {
            IDirectoryObject directoryObject = null;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            directoryObject = service.GetDirectoryObject(false, shortName);

            if (directoryObject != null)
            {
                CacheDirectoryObjectName(directoryObject);
            }

            return directoryObject;
        }

        /// <summary>
        /// Extended form of the object, used by GetMyServersStatus for the Favorites and Following
        /// id lists. It is cached by name in the same way.
        /// </summary>
        internal static IDirectoryObjectEx GetDirectoryObjectEx(int id)
        {
            IDirectoryObjectEx directoryObject = null;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            directoryObject = service.GetDirectoryObjectEx(id, false);

            CacheDirectoryObjectName(directoryObject);

            return directoryObject;
        }

        /// <summary>
        /// Gets the object by identifiers.
        /// </summary>
        /// <param name="ids">The identifiers.</param>
        /// <returns></returns>
        internal static List<IDirectoryObject> GetDirectoryObjects(int[] ids)
        {
            // The array from the service is copied into a list, and every entry is added to the
            // name cache.
            List<IDirectoryObject> directoryObjects = new List<IDirectoryObject>();

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            directoryObjects = service.GetDirectoryObject(ids, false).ToList();

            directoryObjects.ForEach(CacheDirectoryObjectName);

            return directoryObjects;
        }
        #endregion

        #region Directory
        /// <summary>
        /// Gets the directory.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns></returns>
        internal static List<IDirectoryObject> GetDirectory(DirectoryObjectType objectType)
        {
            // Unpaged call: the three nulls send no search pattern, page or page size, and the
            // more flag is discarded.
            List<IDirectoryObject> list = null;

            bool more = false;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            list = service.GetDirectory<DefaultDirectoryObjectFactory>(SessionHandler.CurrentUserId, objectType, null, null, null, out more);

            return list;
        }

        /// <summary>
        /// Gets the directory.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="searchText">The search text.</param>
        /// <param name="more">if set to <c>true</c> [more].</param>
        /// <returns></returns>
        internal static List<IDirectoryObject> GetDirectory(DirectoryMode mode, DirectoryObjectType? objectType, string searchText, int page, out bool more)
        {
            List<IDirectoryObject> list = null;

            bool hasMore = false;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();

            // Outside AddFavorite mode the service does the paging. The search text is wrapped in
            // % wildcards, so it matches anywhere in the name. Matching entries from
            // Egg.SearchDirectoryEggs are appended after the service page, so a page can hold more
            // than DirectoryPageSize items.
            if (mode != DirectoryMode.AddFavorite)
            {
                // All
                list = service.GetDirectory<DefaultDirectoryObjectFactoryEx>(SessionHandler.CurrentUserId, objectType, string.Format("%{0}%", searchText), page, Settings.Default.DirectoryPageSize, out hasMore);

                list.AddRange(Egg.SearchDirectoryEggs(searchText));
            }
            else
            {
                // Favorites
                int currentUserId = SessionHandler.CurrentUserId;
                // In AddFavorite mode all matches are fetched unpaged. Objects already in the
                // user's favorites and the user's own object can then be removed before the paging
                // below.
                list = service.GetDirectory<DefaultDirectoryObjectFactoryEx>(SessionHandler.CurrentUserId, objectType, string.Format("%{0}%", searchText),  null, null, out hasMore);

                List<Favorite> currentFavorites = GetFavorites(currentUserId);

                list = list.Where(d => !currentFavorites.Exists(f => f.ObjectId == d.Id)).Where(d => d.Id != currentUserId).ToList();

                // If the requested page is less than the maximum Directory Page Size...
                list = list.Skip((page - 1) * Settings.Default.DirectoryPageSize).Take(Settings.Default.DirectoryPageSize + 1).ToList();
                // One extra item was taken to detect a further page. Example: page size 10, page 2
                // skips 10 and takes up to 11. If 11 come back, more is true and the eleventh is
                // dropped.
                if (list.Count() > Settings.Default.DirectoryPageSize)
                {
                    hasMore = true;
                    list = list.Take(Settings.Default.DirectoryPageSize).ToList();
                }
            }

            // Cache Directory object names (done by Function)

            list.ForEach(CacheDirectoryObjectName);

            more = hasMore;

            return list;
        }

        /// <summary>
        /// Gets the directory object's object identifier.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        internal static int? GetDirectoryObjectId(string name)
        {
            // Searches the name cache first. The cast to int? makes a miss come back as null
            // rather than 0. SingleOrDefault throws if two cached objects share the same name.
            int? objectId = (from n in objectNames where n.Value.Name == name select (int?)n.Key).SingleOrDefault();

            if (objectId == null)
            {
                // Fall back to calling the remote service. We may have not got this object back on our list, because of paging issues, etc.

                IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
                // The true argument is passed as shown. A found object is cached below, so the
                // next lookup by this name is answered locally.
                IDirectoryObjectEx directoryObject =  service.GetDirectoryObjectEx(name, true);
                if (directoryObject == null)
                // if directoryobject == null...
                {
                    // ...then return null for objectId as we still can't map its name to an Id.
                    return null;
                }
                else
                {
                    // otherwise return what we got
                    objectId = directoryObject.Id;

                    // cache it since we have it now
                    CacheDirectoryObjectName(directoryObject);
                }
            }

            return objectId.Value;
        }

        /// <summary>
        /// Adds the favorite.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        internal static void AddFavorite(int objectId)
        {
            // Demo mode returns early, so favorites never change in demo mode.
            if (Settings.Default.IsInDemoMode)
            {
                return;
            }

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            service.AddFavorite<Favorite>(SessionHandler.CurrentUserId, objectId);
        }

        /// <summary>
        /// Deletes the favorite.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        internal static void DeleteFavorite(int objectId)
        {
            if (Settings.Default.IsInDemoMode)
            {
                return;
            }

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            service.DeleteFavorite(SessionHandler.CurrentUserId, objectId);
        }

        /// <summary>
        /// Adds the follower.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        internal static int[] AddFollowing(int objectId)
        {
            // Returns the UserId of each follower the service reports after the change.
            List<Follower> followers = new List<Follower>();

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            followers = service.AddFollowing<Follower>(SessionHandler.CurrentUserId, objectId, Settings.Default.IsInDemoMode);

            return followers.Select(f => f.UserId).ToArray();
        }

        /// <summary>
        /// Adds the follower.
        /// </summary>
        /// <param name="objectIds">The object ids.</param>
        internal static void AddFollowing(IEnumerable<int> objectIds)
        {
            // Bulk form for many objects at once. The service's result is discarded.
            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            service.AddFollowing<Follower>(SessionHandler.CurrentUserId, objectIds, Settings.Default.IsInDemoMode);
        }

        /// <summary>
        /// Deletes the follower.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        internal static int[] DeleteFollowing(int objectId)
        {
            // Same as the single AddFollowing, but removes the follow and returns the followers
            // that remain.
            List<Follower> followers = new List<Follower>();

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            followers = service.DeleteFollowing<Follower>(SessionHandler.CurrentUserId, objectId, Settings.Default.IsInDemoMode);

            return followers.Select(f => f.UserId).ToArray();
        }
        #endregion

        #region Names
        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        internal static Names GetObjectName(int id)
        {
            // On a cache miss the object is fetched, which stores its names as a side effect, and
            // the cache is read again. The indexer relies on GetDirectoryObject having stored an
            // entry under this exact id.
            Names name;
            if (!objectNames.TryGetValue(id, out name))
            {
                GetDirectoryObject(id);
                name = objectNames[id];
            }

            return name;
        }
        #endregion

        #region Notifications

        /// <summary>
        /// Gets the notifications.
        /// </summary>
        /// <returns></returns>
        internal static List<NotificationSummaryGroup> GetNotifications()
        {
            // Sends the base UTC offset of the client's time zone. TimeZoneInfo.BaseUtcOffset does
            // not include daylight saving time.
            List<NotificationSummaryGroup> notifications = null;

            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            notifications = service.GetNotifications(userId: SessionHandler.CurrentUserId, clientUtcOffsetTimeSpan: SessionHandler.ClientTimeZoneInfo.BaseUtcOffset);

            return notifications;
        }

        #endregion

        #region Asset Status Info
        /// <summary>
        /// Gets the asset status information.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        internal static List<AssetStatusGrouping> GetNextAssetStatusInfo(int id, ApplicationDashboardFilter appDashFilter, string appDashSearch, int page, out bool more)
        {
            // Only assets from GetUserAssets belonging to this application are shown. Assets with
            // no polled status yet appear as entries that hold only id, name and alias from the
            // name cache.
            bool moreNext = false;
            
             // filter the asset status's such that only application servers represented are assigned to the current user
            IEnumerable<AssetStatusInfo> applicationAssetStatusInfos = GetUserAssets().Where(a => a.ApplicationId == id).ToList();
            List<AssetStatusGrouping> assetStatusGroupings = new List<AssetStatusGrouping>();

            // all versions prior to SQDM 6.0.0 don't support the outage feature introduced in SQDM 6.0.0 so will never recover server separation if it 
            // was ever lost in this run session and they will show a ring of 5 servers each time. So in this case revert back to the original code 
            // and take as many returned as there are.
            while (page > 0 && assetStatusGroupings.Count == 0)
            {
                // Reset on every pass, so the flag describes only the page finally returned. An
                // empty search string matches every alias, because each alias contains itself.
                moreNext = false;
                // Statuses
                List<AssetStatusInfo> assets = applicationAssetStatusInfos
                                                .Where(a => a.Alias.IndexOf((String.IsNullOrWhiteSpace(appDashSearch) ? a.Alias : appDashSearch), StringComparison.OrdinalIgnoreCase) >= 0)
                                                .OrderByDescending(a => appDashFilter == ApplicationDashboardFilter.Status ? a.GroupingStatus : null)
                                                .ThenBy(a => a.Alias)
                                                .Skip((page - 1) * Settings.Default.ApplicationDashboardPageSize)
                                                .Take((page * Settings.Default.ApplicationDashboardPageSize) + 1)
                                                .ToList();

                // One extra item marks a further page. Example: page size 5 and page 2 skip 5 and
                // take up to 11. If more than 5 remain, more is true and only the first 5 are
                // kept.
                if (assets.Count() > Settings.Default.ApplicationDashboardPageSize)
                {
                    moreNext = true;
                    assets = assets.Take(Settings.Default.ApplicationDashboardPageSize).ToList();
                }

                // With the Status filter, groups appear in the descending status order of the
                // sorted list, because GroupBy keeps the order in which keys first appear.
                // Otherwise every asset falls into one group with a null key.
                assetStatusGroupings = assets.GroupBy(a => appDashFilter == ApplicationDashboardFilter.Status ? a.GroupingStatus : null)
                                        .Select(a => new AssetStatusGrouping
                                                    {
                                                        Status = a.Key,
                                                        AssetStatusInfos = a.ToList()
                                                    })
                                        .ToList();

                // When the requested page comes back empty, for example after servers disappeared,
                // the loop steps back one page at a time. It stops at the first non-empty page, or
                // at page 0, which returns an empty list. The caller is not told which page was
                // used.
                if (assetStatusGroupings.Count == 0)
                {
                    // SQDM 25273 - send one page back and return servers in their proper place.
                    page--;
                }
            }
            more = moreNext;

            return assetStatusGroupings;
        }
        
        #endregion

        #region Asset Overview

        /// <summary>
        /// Gets the asset overview.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <returns></returns>
        internal static AssetOverview GetAssetOverview(int applicationId, int assetId)
        {
            object cachedAssetOverview;
            // The key covers application and asset, e.g. "AssetInfo|3|12". The same string also
            // keys the per-session config snapshot below.
            String assetOverviewCacheKey = ASSETINFOKEY + "|" + applicationId + "|" + assetId;

            // The first read takes no lock, so the common case of a cached overview never waits.
            cachedAssetOverview = HttpContext.Current.Cache[assetOverviewCacheKey];

            AssetOverview assetOverview = null;

            if (cachedAssetOverview == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    // GetSyncObject gives one lock per item kind, application and asset, so
                    // requests for other servers are not blocked. Monitor.Enter with lockTaken
                    // lets the finally release only a lock that was actually taken.
                    syncObj = GetSyncObject(CacheItem.AssetOverview, applicationId, assetId);
                    Monitor.Enter(syncObj, ref lockTaken);

                    // double checked lock
                    cachedAssetOverview = HttpContext.Current.Cache[assetOverviewCacheKey];
                    if (cachedAssetOverview == null)
                    {
                        DataTable configSnapShot = null;
                        // The Config table saved by the previous call for this key is sent back
                        // with the command. On a session's first call TryGetValue leaves it null.
                        SessionHandler.ApplicationAssetConfigurationTables.TryGetValue(assetOverviewCacheKey, out configSnapShot);

                        // The command arguments are the server name from the name cache and that
                        // config snapshot.
                        object[] args = new object[2];
                        args[0] = GetObjectName(assetId).Name;
                        args[1] = configSnapShot;

                        // Execute the application command
                        using (DataSet result = ExecuteApplicationCommand<DataSet>(applicationId, GETASSETOVERVIEWCOMMAND, args))
                        {
                            // A copy of the returned Config is kept per session, so the stored
                            // table does not belong to the DataSet disposed at the end of the
                            // block. The Alerts table must hold exactly one row: Single throws on
                            // zero or several rows.
                            SessionHandler.ApplicationAssetConfigurationTables[assetOverviewCacheKey] = result.Tables["Config"].Copy();

                            // Retrieve the important details we need from the result set
                            assetOverview = result.Tables["Alerts"].AsEnumerable().Select(alerts => new AssetOverview
                                                                                                    {
                                                                                                        LastRefresh = alerts.Field<DateTime?>("LastScheduledRefresh"),
                                                                                                        CriticalAlertCount = alerts.Field<int>("NumberCritical"),
                                                                                                        WarningAlertCount = alerts.Field<int>("NumberWarning"),
                                                                                                        InformationAlertCount = alerts.Field<int>("NumberInformational")
                                                                                                    }).Single();

                            // Each Areas row sets one area status by name. An unknown name is
                            // ignored, and an area with no row keeps its default value. States go
                            // through TranslateToAssetStatus, so a state of 4 gives Warning.
                            result.Tables["Areas"].AsEnumerable().Select(a => new { Area = a.Field<string>("Area"), State = a.Field<int>("State") }).ToList().ForEach(a =>
                            {
                                switch (a.Area)
                                {
                                    case "Sessions":
                                        assetOverview.SessionsStatus = TranslateToAssetStatus(a.State);
                                        break;
                                    case "Queries":
                                        assetOverview.QueriesStatus = TranslateToAssetStatus(a.State);
                                        break;
                                    case "Resources":
                                        assetOverview.ResourcesStatus = TranslateToAssetStatus(a.State);
                                        break;
                                    case "Databases":
                                        assetOverview.DatabasesStatus = TranslateToAssetStatus(a.State);
                                        break;
                                    case "Services":
                                        assetOverview.ServicesStatus = TranslateToAssetStatus(a.State);
                                        break;
                                    case "Logs":
                                        assetOverview.LogsStatus = TranslateToAssetStatus(a.State);
                                        break;
                                    case "Operational":
                                        assetOverview.OperationalStatus = TranslateToAssetStatus(a.State);
                                        break;
                                    case "Custom":
                                        assetOverview.CustomStatus = TranslateToAssetStatus(a.State);
                                        break;
                                }
                            }); //ForEach

                            // Name/Value rows fill Properties. GetAgentInfo later reads
                            // "Clustered" from it and GetSQLServerVersion reads "Version".
                            result.Tables["Properties"].AsEnumerable().Select(p => new { Name = p.Field<string>("Name"), Value = p.Field<string>("Value") }).ToList().ForEach(a =>
                            {
                                assetOverview.Properties.Add(a.Name, a.Value);
                            });

                            // The overall status follows the most severe non-zero count. Any
                            // critical gives Critical, otherwise any warning gives Warning.
                            // Informational alerts and no alerts both give Normal. Example: counts
                            // 0, 3, 5 give Warning.
                            if (assetOverview.CriticalAlertCount > 0)
                            {
                                assetOverview.Status = AssetStatus.Critical;
                            }
                            else if (assetOverview.WarningAlertCount > 0)
                            {
                                assetOverview.Status = AssetStatus.Warning;
                            }
                            else if (assetOverview.InformationAlertCount > 0)
                            {
                                assetOverview.Status = AssetStatus.Normal;
                            }
                            else // must be green
                            {
                                assetOverview.Status = AssetStatus.Normal;
                            }

                            // Cache the data
                            HttpContext.Current.Cache.Insert(assetOverviewCacheKey,
                                                             assetOverview,
                                                             null,
                                                             DateTime.Now.AddMinutes(Settings.Default.AssetDashboardDataCacheMinutes),
                                                             Cache.NoSlidingExpiration);

                            // The entry expires AssetDashboardDataCacheMinutes after insertion.
                            // The local variable is set so the code after the lock reads the new
                            // object without another cache lookup.
                            cachedAssetOverview = assetOverview;

                        } // dispose Result

                        // clear the any cached server details, so they will be pulled fresh when next accessed
                        ClearAssetCache(applicationId, assetId);
                    }
                }
                finally
                {
                    // Runs even when the command times out or the tables are malformed, so a
                    // failed refresh never leaves the lock held.
                    if (lockTaken)
                        Monitor.Exit(syncObj );
                }//try-catch-finally
            }
            
            assetOverview = (AssetOverview)cachedAssetOverview;
                        
            // The maintenance check is made on every call against the latest background status,
            // and it writes onto the cached object itself. A server that enters maintenance shows
            // Maintenance from then on, until that cache entry expires.
            if (assetStatusInfos.Values.Any(s => s.AssetId == assetId && s.Status == AssetStatus.Maintenance))
            {
                assetOverview.Status = AssetStatus.Maintenance;
            }

            return assetOverview;
        }

        /// <summary>
        /// Clears the asset cache.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        internal static void ClearAssetCache(int applicationId, int assetId)
        {
            // Removes the four per-server keys built for this server. It then removes every
            // session entry and every database-files entry by prefix, which covers all servers,
            // not just this one. The overview and disk entries are not touched.
            HttpContext.Current.Cache.Remove(GenerateAlertKey(applicationId, assetId));
            HttpContext.Current.Cache.Remove(GenerateMetricKey(applicationId, assetId));
            HttpContext.Current.Cache.Remove(GenerateAgentInfoKey(applicationId, assetId));
            HttpContext.Current.Cache.Remove(GenerateDatabaseInfoKey(applicationId, assetId));
            RemoveSessionCacheItems();
            RemoveDatabaseCacheItems();
        }
        
        #endregion

        #region Alert

        /// <summary>
        /// Gets the database active alerts.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        internal static List<Alert> GetDatabaseActiveAlerts(int applicationId, int assetId, string databaseName)
        {
            // Filters the server's cached alert list by exact database name. Alerts with no
            // database name match only when databaseName is null.
            return GetAssetActiveAlerts(applicationId, assetId).Where(a => a.Database == databaseName).ToList();
        }

        /// <summary>
        /// Gets the asset active alerts.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        internal static List<Alert> GetAssetActiveAlerts(int applicationId, int assetId, AlertCategory category)
        {
            // AlertCategory.All returns every alert. Any other value keeps only alerts of that
            // category.
            return GetAssetActiveAlerts(applicationId, assetId).Where(a => category == AlertCategory.All || a.Category == category).ToList();
        }

        /// <summary>
        /// Gets the asset active alert.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="alertId">The alert id.</param>
        /// <returns></returns>
        internal static Alert GetAssetActiveAlert(int applicationId, int assetId, int alertId)
        {
            // SingleOrDefault returns null when no alert has the id, and throws if two alerts
            // share it.
            return GetAssetActiveAlerts(applicationId, assetId).SingleOrDefault(a => a.Id == alertId);
        }

        /// <summary>
        /// Gets the asset metric samples.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="cache">The cache.</param>
        /// <param name="interval">The interval in minutes.</param>
        /// <returns></returns>
        internal static List<MetricSample> GetAssetMetricSamples(int applicationId, int assetId, Cache cache, int interval)
        {
            // Unlike the other loaders, this one is given the cache as a parameter.
            // GetAssetDiskDrives passes HttpContext.Current.Cache.
            string metricConfigKey = ASSETMETRICCONFIGKEY + "|" + applicationId + "|" + assetId;
            string metricKey = GenerateMetricKey(applicationId, assetId);

            List<MetricSample> metricSamples = (List<MetricSample>)cache.Get(metricKey);
            if (metricSamples == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    syncObj = GetSyncObject(CacheItem.AssetMetric, applicationId, assetId);
                    Monitor.Enter(syncObj, ref lockTaken);
                    metricSamples = (List<MetricSample>)cache.Get(metricKey);

                    // The fetched history covers HistoricalTimespanInMinutes. Each MetricData row
                    // becomes a sample: the State byte goes through TranslateToAlertStatus and
                    // Informational is then shown as Normal. The Value column is parsed as text by
                    // ConvertToDouble, so null or non-numeric values become null. The Metric int
                    // is cast to MetricType.
                    if (metricSamples == null)
                    {
                        // Get the last snapshot of the metric config table
                        DataTable metricConfig = (DataTable)cache.Get(metricConfigKey);

                        // The third argument is the Config table saved by the previous fetch, or
                        // null the first time. The returned Config is stored with no expiry, while
                        // the samples expire after AssetMetricDataCacheMinutes.
                        object[] args = new object[3];
                        args[0] = GetObjectName(assetId).Name;
                        args[1] = new TimeSpan(0, Settings.Default.HistoricalTimespanInMinutes, 0);
                        args[2] = metricConfig;

                        // Execute the application command
                        using (DataSet result = ExecuteApplicationCommand<DataSet>(applicationId, GETASSETMETRICHISTORYCOMMAND, args))
                        {
                            // Cache the metric config
                            cache.Insert(metricConfigKey, result.Tables["Config"].Copy());

                            // Retrieve the important details we need from the result set
                            metricSamples = result.Tables["MetricData"].AsEnumerable().Select(m => new {
                                SampleTime = m.Field<DateTime>("CollectionDateTime"),
                                Status = TranslateToAlertStatus(m.Field<byte>("State")),
                                Type = (MetricType)m.Field<int>("Metric"),
                                Value = ConvertToDouble(m.Field<Object>("Value")),
                                Instance = m.Field<string>("Instance")
                            }).Select(m => new MetricSample
                                       {
                                           SampleTime = m.SampleTime,
                                           Status = m.Status == AlertStatus.Informational ? AlertStatus.Normal : m.Status,
                                           Type = m.Type,
                                           Value = AdjustMetricValue(m.Value, m.Type),
                                           Instance = m.Instance
                                       }).ToList();

                            // Cache the data
                            cache.Insert(metricKey, metricSamples, null, DateTime.Now.AddMinutes(Settings.Default.AssetMetricDataCacheMinutes), Cache.NoSlidingExpiration);

                        } // dispose Result
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            }
            // The whole history stays cached, and the interval filter is applied on every call.
            // The comparison with UtcNow treats CollectionDateTime as UTC. Example: an interval of
            // 30 at 10:00 UTC keeps samples taken from 09:30 on.
            var datefilter = DateTime.UtcNow.AddMinutes(-interval);
            return metricSamples.Where(m => m.SampleTime >= datefilter).ToList();
        }
        #endregion

        #region MyServers
        /// <summary>
        /// Starts the background task that keeps refreshing the My Servers statuses.
        /// </summary>
        /// <param name="httpApplication">The application.</param>
        internal static void MyServersRefreshProcess(HttpApplication httpApplication)
        {
            // Start the task
            Task task = new Task(
                () =>{
                    // The loop runs for the life of the process. Each pass lists all applications,
                    // refreshes their server statuses, logs any failure through Elmah for the
                    // given HttpApplication, and then sleeps before the next pass.
                    while (true)
                    {
                        try
                        {
                            IPulseRemotingService newsService = GetServiceReference<IPulseRemotingService>();

                            bool monitoredSQLServersExist = false;
                            // No user id is sent, unlike the per-user directory calls elsewhere.
                            // The more flag is ignored.
                            List<IDirectoryObject> applications = newsService.GetDirectory<DefaultDirectoryObjectFactoryEx>(null, DirectoryType.Applications, null, null, null, out monitoredSQLServersExist);

                            // Applications are polled in parallel. When one throws,
                            // Parallel.ForEach stops starting new iterations and throws an
                            // AggregateException after the running ones finish. The outer catch
                            // logs it, and the next pass tries again.
                            Parallel.ForEach(applications, application =>{
                                try
                                {
                                    // Execute the application command
                                    List<AssetStatusInfo> stats = GetAssetStatusInfoFromApplication(newsService, application.Id);
                                    
                                    // AddOrUpdate replaces any older entry for the asset with the
                                    // fresh one. Several threads write here at once, which the
                                    // ConcurrentDictionary allows.
                                    stats.ForEach( s => assetStatusInfos.AddOrUpdate(s.AssetId, s, (k, v) => v = s));

                                    // Remove any asset overview status info for assets that weren't in the last update from the server.
                                    // AssetIDs are totally independent databases so if it's not in the list as an asset on a given server
                                    // then it's not there anymore and should be removed from the cache.
                                    var goners = assetStatusInfos.Values.Where(a => a.ApplicationId == application.Id)
                                                .Except(stats, new AssetStatusInfoComparer()).ToList();
                                    // Example: the cache holds assets 7, 8 and 9 for this
                                    // application and the server reports 7 and 9, so asset 8 is
                                    // removed. AssetStatusInfoComparer decides which entries count
                                    // as the same asset.
                                    AssetStatusInfo tossed;
                                    goners.ForEach(a => assetStatusInfos.TryRemove(a.AssetId, out tossed));
                                }
                                catch (Exception)
                                {
                                    // Remove any cached assets for this application since the application server failed to respond to the request.
                                    var goners = assetStatusInfos.Values.Where(a => a.ApplicationId == application.Id).ToList();
                                    AssetStatusInfo tossed;
                                    goners.ForEach(a => assetStatusInfos.TryRemove(a.AssetId, out tossed));
                                    // Rethrows so the failure still reaches the log, after this
                                    // application's entries have been cleared.
                                    throw;
                                }
                            }); // ForEach
                        }
                        catch (Exception ex)
                        {
                            // Every error is logged and swallowed here, so one failed pass never
                            // ends the while loop.
                            ErrorSignal.Get(httpApplication).Raise(ex);
                        }

                        // Sleep blocks the task's thread. With LongRunning the default scheduler
                        // gives the task a dedicated thread rather than a pool thread, so the
                        // endless loop holds no pool worker.
                        Thread.Sleep(Settings.Default.AssetOverviewRefreshIntervalSeconds*1000);
                    } // while
                }, // task lambda
                TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning
            );//task definition

            // set the task priority and such for  long running and indefinte task
            task.Start(TaskScheduler.Default);
        }

        /// <summary>
        /// Gets the my servers status.
        /// </summary>
        /// <returns></returns>
        internal static AssetStatus? GetMyServersStatus()
        {
            // The user's extended object is fetched from the service on every call, to read the
            // Favorites and Following id lists. Only servers that have a cached status count
            // toward the result.
            IDirectoryObjectEx user = GetDirectoryObjectEx(SessionHandler.CurrentUserId);

            // Get list of stats for following/favorite servers
            List<AssetStatusInfo> myServers = assetStatusInfos.Values.Where(s => user.Favorites.Concat(user.Following).Distinct().Any(f => f == s.AssetId)).ToList();

            // Set the status to the highest severity...
            if (myServers.Any(s => s.Status == AssetStatus.Critical))
            {
                // Severities are checked from most to least severe, so a single Critical server
                // makes the result Critical. Example: Normal, Warning and Maintenance give
                // Warning. Null means none of the user's favorite or followed servers has a cached
                // status.
                return AssetStatus.Critical;
            }
            else if (myServers.Any(s => s.Status == AssetStatus.Warning))
            {
                return AssetStatus.Warning;
            }
            else if (myServers.Any(s => s.Status == AssetStatus.Information))
            {
                return AssetStatus.Information;
            }
            else if (myServers.Any(s => s.Status == AssetStatus.Normal))
            {
                return AssetStatus.Normal;
            }
            else if (myServers.Any(s => s.Status == AssetStatus.Maintenance))
            {
                return AssetStatus.Maintenance;
            }
            else
            {
                return null;
            }            
        }

        internal static List<AssetStatusInfo> GetMyServersList(MyServersFilter filter, string searchText = null)
        {
            IEnumerable<int> assets;

            // Following merges favorites and followings and keeps entries that
            // Utility.ConvertObjectTypeFromString maps to Application. All takes every asset with
            // a cached status. Any other filter value throws NotImplementedException.
            switch (filter)
            {
                case MyServersFilter.Following:
                    List<Favorite> following = GetFavorites(SessionHandler.CurrentUserId);
                    List<Following> followed = GetFollowing(SessionHandler.CurrentUserId);
                    assets = following.Concat(followed).Where(f => Utility.ConvertObjectTypeFromString(f) == ObjectType.Application).Select(f => f.ObjectId).Distinct().ToList();
                    break;
                case MyServersFilter.All:
                    assets = assetStatusInfos.Values.Select(a => a.AssetId).Distinct().ToList();
                    break;
                default:
                    throw new NotImplementedException();
            }

            // filter the asset status's such that only application servers represented are assigned to the current user
            // and return only those application servers that containt the search text, unless its empty
            assets = GetUserAssets().Where(a => assets.Contains(a.AssetId)).Select(a => a.AssetId).Distinct().ToList();

            // Assets with a cached status use it. The rest are added below as entries holding only
            // id, name and alias from the name cache, so a server not yet polled still appears.
            List<AssetStatusInfo> assetStatusInfoList = assetStatusInfos.Values.Where(s => assets.Contains(s.AssetId)).ToList();

            assetStatusInfoList = assetStatusInfoList.Concat(assets.Except(assetStatusInfoList.Select(a => a.AssetId)).Select(a => new AssetStatusInfo
                                    {
                                        AssetId = a,
                                        Name = GetObjectName(a).Name,
                                        Alias = GetObjectName(a).Alias
                                    })).ToList();

            // The search is a case-sensitive Contains on the alias. A null searchText is replaced
            // by the alias itself, which always matches, and an empty string matches everything
            // too.
            return assetStatusInfoList.Where(a => a.Alias.Contains(searchText ?? a.Alias)).ToList();
        }
        #endregion

        #region Status

        /// <summary>
        /// Refreshes the alerts.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <exception cref="Melretro.SQLdm.Mobile.Helpers.UIProcessException">Error attempting to refresh alerts for server {0}</exception>
        internal static void RefreshAlerts(int applicationId, int assetId)
        {
            // The name lookup sits outside the try, so its failures reach the caller unchanged.
            // The command's result is discarded.
            string assetName = GetObjectName(assetId).Name;

            try
            {
                // Execute the application command
                ExecuteApplicationCommand<object[]>(applicationId, SENDREFRESHALERTSCOMMAND, new object[] { assetName });
            }
            catch (Exception ex)
            {
                // Any failure of the command, including the timeout from
                // ExecuteApplicationCommand, is wrapped as UnableToRefreshAlerts with the original
                // exception as the inner one.
                throw new UIProcessException(UIProcessExceptionType.UnableToRefreshAlerts, String.Format("Error attempting to refresh alerts for server {0}", assetName), ex);
            }
        }

        /// <summary>
        /// Gets the asset disk drives.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <returns></returns>
        internal static List<String> GetAssetDiskDrives(int applicationId, int assetId)
        {
            // Cached per server for DisksDataCacheMinutes, under its own lock kind.
            string diskCacheKey = DISKSKEY + "|" + applicationId + "|" + assetId;
            List<String> disks = (List<String>)HttpContext.Current.Cache.Get(diskCacheKey);

            if (disks == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    // While the Disks lock is held, GetAssetMetricSamples may take the AssetMetric
                    // lock for the same server, so here the locks are nested in that order.
                    syncObj = GetSyncObject(CacheItem.Disks, applicationId, assetId);
                    Monitor.Enter(syncObj, ref lockTaken);

                    disks = (List<string>)HttpContext.Current.Cache.Get(diskCacheKey);
                    // Only the last 30 minutes of samples are used. Each distinct instance of a
                    // DiskReadsPerSecond sample becomes one entry. Example: samples for instances
                    // C: and D: give two entries. A disk with no sample in that window is not
                    // listed.
                    if (disks == null)
                    {
                        // we use the metrics because there is no query to pull the list
                        disks = GetAssetMetricSamples(applicationId, assetId, HttpContext.Current.Cache, 30)
                            .Where(s => s.Type == MetricType.DiskReadsPerSecond) // reads
                            .Select(s => s.Instance) // disk letter is the instance
                            .Distinct()
                            .ToList();

                        // Cache the data
                        HttpContext.Current.Cache.Insert(diskCacheKey,
                                                         disks,
                                                         null,
                                                         DateTime.Now.AddMinutes(Settings.Default.DisksDataCacheMinutes),
                                                         Cache.NoSlidingExpiration);
                    } // disks == null
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            } // disk==null

            return disks;
        }        
        #endregion

        #region SQL Server
        /// <summary>
        /// Gets the agent information.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <returns></returns>
        internal static AgentInfo GetAgentInfo(int applicationId, int assetId)
        {
            string agentInfoKey = GenerateAgentInfoKey(applicationId, assetId);
            object cachedAgentInfo = HttpContext.Current.Cache[agentInfoKey];
            // The overview is fetched first, which may run its own command, to read the Clustered
            // property. A value whose first three characters are "yes" in any case marks a
            // clustered server. Example: "Yes (2 nodes)" gives true, and "No" gives false.
            string clustered = GetAssetOverview(applicationId, assetId).Properties["Clustered"];
            bool isClustered = (clustered.Length > 2 && string.Equals(clustered.Substring(0, 3), "yes", StringComparison.CurrentCultureIgnoreCase));

            // This default is cached as is when the command returns no table: state Unknown, no
            // jobs, and actions allowed unless the server is clustered.
            AgentInfo agentInfo = new AgentInfo
            {
                ServiceState = ServiceState.Unknown,
                ActionsAllowed = !isClustered,
                Jobs = new List<JobInfo>(),
            };

            if (cachedAgentInfo == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    syncObj = GetSyncObject(CacheItem.AssetAgent, applicationId, assetId);
                    Monitor.Enter(syncObj, ref lockTaken);

                    cachedAgentInfo = HttpContext.Current.Cache[agentInfoKey];

                    // double checked lock
                    if (cachedAgentInfo == null)
                    {
                        // The arguments are the server name and two false flags.
                        using (DataTable result = ExecuteApplicationCommand<DataTable>(applicationId, GETASSETJOBSCOMMAND, new Object[] { GetObjectName(assetId).Name, false, false }))
                        {
                            if (result != null)
                            {
                                // The agent state is read from the table's extended properties. An
                                // unknown or null name makes Enum.Parse throw, which is swallowed
                                // and leaves the state Unknown with the default ActionsAllowed.
                                string agentStatus = (string)result.ExtendedProperties["AgentStatus"];
                                try
                                {
                                    agentInfo.ServiceState = (ServiceState)Enum.Parse(typeof(ServiceState), agentStatus);
                                    // Actions are offered only when the server is not clustered
                                    // and the agent is Unknown, Stopped or Paused.
                                    agentInfo.ActionsAllowed = !isClustered && (agentInfo.ServiceState == ServiceState.Unknown
                                                                   || agentInfo.ServiceState == ServiceState.Stopped
                                                                   || agentInfo.ServiceState == ServiceState.Paused);
                                }
                                catch
                                {
                                }

                                // Status strings go through EnumParseWithDefault, so unknown
                                // values become Unknown instead of throwing. DBNull start times
                                // become null.
                                foreach (DataRow row in result.Rows)
                                {
                                    agentInfo.Jobs.Add(new JobInfo
                                    {
                                        JobId = row.Field<Guid>("JobId"),
                                        JobName = row.Field<string>("JobName"),
                                        Category = row.Field<string>("Category"),
                                        Enabled = row.Field<bool>("Enabled"),
                                        Scheduled = row.Field<bool>("Scheduled"),
                                        JobRunStatus = Utility.EnumParseWithDefault<JobRunStatus>(row.Field<string>("Status"), JobRunStatus.Unknown),
                                        LastJobStepRunStatus = Utility.EnumParseWithDefault<JobStepRunStatus>(row.Field<string>("LastRunStatus"), JobStepRunStatus.Unknown),
                                        LastRunStartTime = (row["LastRunStartTime"] != DBNull.Value ? row.Field<DateTime?>("LastRunStartTime") : null),
                                        LastRunDuration = row.Field<TimeSpan>("LastRunDuration"),
                                        NextRunStartTime = (row["NextRunStartTime"] != DBNull.Value ? row.Field<DateTime?>("NextRunStartTime") : null),
                                        Owner = row.Field<string>("Owner"),
                                        Description = row.Field<string>("Description"),
                                        IsRunning = row.Field<bool>("IsRunning"),
                                    });
                                }
                                // Jobs are sorted by name once, before caching, so every reader
                                // gets the same order.
                                agentInfo.Jobs = agentInfo.Jobs.OrderBy(j => j.JobName).ToList();
                            }
                        }

                        agentInfo.JobCount = agentInfo.Jobs.Count;
                        // JobCount is the number of rows read. The entry expires after
                        // AssetAgentJobsCacheSeconds.
                        HttpContext.Current.Cache.Insert(agentInfoKey, agentInfo, null, DateTime.Now.AddSeconds(Settings.Default.AssetAgentJobsCacheSeconds), Cache.NoSlidingExpiration);
                        cachedAgentInfo = agentInfo;
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            }

            agentInfo = (AgentInfo)cachedAgentInfo;
            // Callers get a new AgentInfo with a new job list, so adding or removing jobs does not
            // touch the cache. The JobInfo objects inside are still the cached ones.
            return new AgentInfo
            {
                ServiceState = agentInfo.ServiceState,
                ActionsAllowed = agentInfo.ActionsAllowed,
                JobCount = agentInfo.JobCount,
                Jobs = agentInfo.Jobs.ToList(),
            };
        }

        /// <summary>
        /// Gets the agent job information.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="jobId">The job id.</param>
        /// <returns></returns>
        internal static JobInfo GetAgentJobInfo(int applicationId, int assetId, Guid jobId)
        {
            // Single throws InvalidOperationException when the job id is not in the cached list.
            JobInfo jobInfo = GetAgentInfo(applicationId, assetId).Jobs.Single(a => a.JobId == jobId);

            // Work around the caching issue of the AgentInfo job history collection by setting it here to a new collection.
            jobInfo.JobHistory = new List<JobHistory>();

            //Execute the application command
            using (DataTable result = ExecuteApplicationCommand<DataTable>(applicationId, GETASSETJOBHISTORYCOMMAND, new object[] { GetObjectName(assetId).Name, jobId, false, Settings.Default.AssetAgentJobHistorySize }))
            {
                // The command gets the server name, the job id, false and the
                // AssetAgentJobHistorySize setting. A null table leaves the history empty.
                if (result != null)
                {
                    foreach (DataRow row in result.Rows)
                    {
                        jobInfo.JobHistory.Add(new JobHistory
                        {
                            JobId = row.Field<Guid>("JobId"),
                            JobName = row.Field<string>("JobName"),
                            JobStepRunStatus = Utility.EnumParseWithDefault<JobStepRunStatus>(row.Field<string>("Status"), JobStepRunStatus.Unknown),
                            StartTime = row.Field<DateTime>("StartTime"),
                            Duration = row.Field<TimeSpan>("Duration"),
                            Retries = row.Field<int>("Retries"),
                            Message = row.Field<string>("Message")
                        });
                    }

                    // The newest run comes first.
                    jobInfo.JobHistory = jobInfo.JobHistory.OrderByDescending(j => j.StartTime).ToList();
                }
            }

            return jobInfo;
        }

        /// <summary>
        /// Sends the agent command.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="command">The command.</param>
        /// <exception cref="Melretro.SQLdm.Mobile.Helpers.UIProcessException"></exception>
        internal static void SQLAgentCommand(int applicationId, int assetId, AgentCommand command)
        {
            //Execute the application command
            var result = ExecuteApplicationCommand<object[]>(applicationId, command == AgentCommand.Start ? SENDSTARTAGENTCOMMAND : SENDSTOPAGENTCOMMAND, new object[] { GetObjectName(assetId).Name });

            // An empty result array means success. It drops this server's cached agent info, so
            // the next read shows the new state. Otherwise the first element is taken as the
            // server's exception and rethrown as UnableToExecuteAgentCommand.
            if (result.Length == 0)
            {
                HttpContext.Current.Cache.Remove(GenerateAgentInfoKey(applicationId, assetId));
            }
            else
            {
                Exception e = result[0] as Exception;
                throw new UIProcessException(UIProcessExceptionType.UnableToExecuteAgentCommand, e.Message, e);
            }
        }

        /// <summary>
        /// Sends the job command.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="jobName">The jobName.</param>.
        /// <param name="jobStep">The jobStep.</param>.
        /// <param name="command">The command.</param>
        /// <exception cref="Melretro.SQLdm.Mobile.Helpers.UIProcessException"></exception>
        internal static void SQLAgentJobCommand(int applicationId, int assetId, string jobName, string jobStep, AgentJobCommand command)
        {
            object[] result = new object[0];

            // Stop sends only the job name. Any other command value starts the job and sends
            // jobStep as well.
            if (command == AgentJobCommand.Stop)
            {
                result = ExecuteApplicationCommand<object[]>(applicationId, SENDSTOPJOBCOMMAND, new object[] { GetObjectName(assetId).Name, jobName });
            }
            else
            {
                result = ExecuteApplicationCommand<object[]>(applicationId, SENDSTARTJOBCOMMAND, new object[] { GetObjectName(assetId).Name, jobName, jobStep });
            }

            // Same result handling as SQLAgentCommand. Both start and stop failures are reported
            // as UnableToStartJob.
            if (result.Length == 0)
            {
                HttpContext.Current.Cache.Remove(GenerateAgentInfoKey(applicationId, assetId));
            }
            else
            {
                Exception e = result[0] as Exception;
                throw new UIProcessException(UIProcessExceptionType.UnableToStartJob, e.Message, e);
            }
        }

        internal static void KillSQLSession(int applicationId, int assetId, int spid)
        {
            string name = GetObjectName(assetId).Name;

            object[] result = ExecuteApplicationCommand<object[]>(applicationId, SENDKILLSESSIONCOMMAND, new object[] { name, spid });

            // Here a one-element result is the failure case, and any other length counts as
            // success.
            if (result.Length == 1)
            {
                Exception e = result[0] as Exception;
                throw new UIProcessException(UIProcessExceptionType.UnableToExecuteAgentCommand, e.Message, e);
            }

            List<List<SessionDetail>> sessionCaches = null;
            bool lockTaken = false;
            Object syncObj = null;
            try
            {
                // Under the session lock for this server, every cached session list whose key
                // starts with the session prefix is collected. The lock is released before the
                // lists are changed.
                syncObj = GetSyncObject(CacheItem.AssetSession, applicationId, assetId);
                Monitor.Enter(syncObj, ref lockTaken);
                sessionCaches = GetCacheItemsByKeyPrefix<List<SessionDetail>>(ASSETSESSIONINFOKEY);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(syncObj);
            }
            if (sessionCaches == null)
            {
                return;
            }
            // The killed spid is removed from each collected list in place. Those are the cached
            // objects themselves, so cached pages show it gone without a new fetch.
            foreach (List<SessionDetail> sessionCache in sessionCaches)
            {
                SessionDetail sessionDetail = sessionCache.Where(s => s.Spid == spid).SingleOrDefault();
                if (sessionDetail != null)
                {
                    sessionCache.Remove(sessionDetail);
                }
            }
        }

        /// <summary>
        /// Gets the sessions summary.
        /// </summary>
        /// <param name="appId">The app id.</param>
        /// <param name="assetId">The asset id.</param>
        internal static SessionsSummary GetSessionsSummary(int appId, int assetId)
        {
            // GetSessions is called for page 1 with no search or filter only so that the
            // unfiltered list ends up in the cache. That list is then read under the lock. If the
            // server returned no rows nothing was cached, and every count stays at its default.
            string key = GenerateSessionInfoKey(appId, assetId, String.Empty, SessionsFilter.None);

            List<SessionDetail> sessions = null;
            bool more = false; int totalCount = 0;

            GetSessions(appId, assetId, String.Empty, SessionsFilter.None, 1, out more, out totalCount);
            bool lockTaken = false;
            Object syncObj = null;
            try
            {
                syncObj = GetSyncObject( CacheItem.AssetSession, appId, assetId);
                Monitor.Enter(syncObj, ref lockTaken);
                sessions = HttpContext.Current.Cache[key] as List<SessionDetail>;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(syncObj);
            }

            SessionsSummary sessionsSummary = new SessionsSummary();
            if (sessions != null)
            {
                // Active means a User session that is not sleeping and has a network address.
                // Blocked means BlockedBy is 0 or more. A lead blocker has Blocking set to true.
                // GetSessions derives its filtered lists with the same tests.
                sessionsSummary.ActiveProcesses = sessions.Count(s => s.Type == "User" && NotSleepingStatus(s.Status) && ! String.IsNullOrEmpty(s.NetworkAddress)); 
                sessionsSummary.BlockedProcesses = sessions.Count(s => s.BlockedBy != null && s.BlockedBy >= 0); 
                sessionsSummary.LeadBlockers = sessions.Count(s => s.Blocking != null && s.Blocking.Value);
            }
            return sessionsSummary;
        }

        /// <summary>
        /// Query to see if the session is in a non-sleep status in regards to its activity on the agent
        /// </summary>
        /// <param name="status">The status.</param>
        private static Boolean NotSleepingStatus(String status)
        {
            // Null or empty counts as sleeping. Otherwise the trimmed, lower-cased status is
            // compared with "sleeping". Example: " Sleeping " gives false and "running" gives
            // true.
            if (String.IsNullOrEmpty(status))
            {
                return false;
            }
            return status.Trim().ToLower() != "sleeping";
        }
 
        /// <summary>
        /// Gets the sessions.
        /// </summary>
        /// <param name="appId">The app id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="page">The page.</param>
        /// <param name="hasMore">if set to <c>true</c> [has more].</param>
        internal static List<SessionDetail> GetSessions(int appId, int assetId, string searchTerm, SessionsFilter filter, int page, out bool hasMore, out int totalCount)
        {
            hasMore = false;
            totalCount = 0;

            // key names the unfiltered list for this server, and filterKey the list for this
            // search term and filter. With an empty term and SessionsFilter.None they are the same
            // key. Example: app 3, asset 12, term "abc" and a filter whose value is 2 give
            // "AssetSessionInfo|3|12|abc|2".
            string key = GenerateSessionInfoKey(appId, assetId, String.Empty, SessionsFilter.None);
            string filterKey = GenerateSessionInfoKey(appId, assetId, searchTerm, filter);

            string assetName = GetObjectName(assetId).Name;

            List<SessionDetail> sessions = HttpContext.Current.Cache[key] as List<SessionDetail>;
            List<SessionDetail> cachedSessions = HttpContext.Current.Cache[filterKey] as List<SessionDetail>;
            List<SessionDetail> results = null;

            // Active, Blocked and Blocking with no search term are derived from the cached
            // unfiltered list when it exists, so no command runs. The derived list is not stored
            // under filterKey.
            if ((sessions != null) && (String.IsNullOrEmpty(searchTerm)))
            {
                // Search term empty, no filter, and we have generalized sessions
                if ((filter == SessionsFilter.Active) || (filter == SessionsFilter.Blocked) || (filter == SessionsFilter.Blocking))
                {
                    // We don't need data from the application. Just perform a quick subquery off the generalized sessions object. They're parsed versions of our query.
                    results = new List<SessionDetail>();
                    if (filter == SessionsFilter.Active)
                    {
                        results = sessions.Where(s => s.Type == "User" && NotSleepingStatus(s.Status) && !String.IsNullOrEmpty(s.NetworkAddress)).ToList();
                    }
                    else if (filter == SessionsFilter.Blocked)
                    {
                        results = sessions.Where(s => s.BlockedBy != null && s.BlockedBy >= 0).ToList();
                    }
                    else if (filter == SessionsFilter.Blocking)
                    {
                        results = sessions.Where(s => s.Blocking != null && s.Blocking.Value).ToList();
                    }
                    cachedSessions = results;
                }
            }

            // Otherwise the list for this term and filter is fetched from the server and cached
            // for AssetSessionsCacheSeconds.
            if (cachedSessions == null)
                // Cached item is of expected data and we don't have a generalized session yet to fall back on...
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    syncObj = GetSyncObject(CacheItem.AssetSession, appId, assetId);
                    Monitor.Enter(syncObj, ref lockTaken);
                    cachedSessions = HttpContext.Current.Cache[filterKey] as List<SessionDetail>;

                    // double checked lock
                    if (cachedSessions == null)
                    {
                        // Exactly one of these flags, or none for the other filters, is true. They
                        // go to the server in this order after the asset name and search term.
                        bool isActive = filter == SessionsFilter.Active;
                        bool isBlocking = filter == SessionsFilter.Blocking;
                        bool isBlocked = filter == SessionsFilter.Blocked;
                        bool isTopCpu = filter == SessionsFilter.TopCpu;
                        bool isTopIO = filter == SessionsFilter.TopIo;
                        bool isTopMemory = filter == SessionsFilter.TopMemory;
                        bool isTopWait = filter == SessionsFilter.TopWait;
                        using (DataTable result = ExecuteApplicationCommand<DataTable>(appId, "get-sessions", assetName,
                                                                                        searchTerm,
                              isActive, isBlocking, isBlocked, isTopCpu, isTopIO, isTopMemory, isTopWait))
                        {
                            // No rows return an empty list and cache nothing, so the next call
                            // asks the server again. The out values stay at false and 0.
                            if ((result == null) || (result.Rows.Count == 0))
                            {
                                return new List<SessionDetail>();
                            }

                            cachedSessions = result.AsEnumerable().Select(s => new SessionDetail
                                {
                                    UTCCollectionDateTime = s.Field<DateTime>("UTCCOllectionDateTime"),
                                    Spid = s.Field<int>("Spid"),
                                    Type = s.Field<string>("Type"),
                                    Status = s.Field<string>("Status"),
                                    User = s.Field<string>("User"),
                                    Database = s.Field<string>("Database"),
                                    Application = s.Field<string>("Application"),
                                    Cpu = s.Field<TimeSpan>("Cpu"),
                                    CpuDelta = s.Field<TimeSpan>("CpuDelta"),
                                    IO = s.Field<long?>("IO"),
                                    IoDelta = s.Field<long?>("IODelta"),
                                    Memory = s.Field<decimal?>("Memory"),
                                    Host = s.Field<string>("Host"),
                                    NetLibrary = s.Field<string>("NetLibrary"),
                                    NetworkAddress = s.Field<string>("NetworkAddress"),
                                    OpenTransactions = s.Field<long?>("OpenTransactions"),
                                    LoginTime = s.Field<DateTime?>("LoginTime"),
                                    LastActivity = s.Field<DateTime?>("LastActivity"),
                                    WaitTime = s.Field<TimeSpan>("WaitTime"),
                                    WaitType = s.Field<string>("WaitType"),
                                    WaitResource = s.Field<string>("WaitResource"),
                                    Blocking = s.Field<bool?>("Blocking"),
                                    BlockedBy = s.Field<int?>("BlockedBy"),
                                    LastCommand = s.Field<string>("LastCommand"),
                                    SessionUserAllocatedTotal = s.Field<decimal?>("SessionUserAllocatedTotal"),
                                    SessionUserDeallocatedTotal = s.Field<decimal?>("SessionUserDeallocatedTotal"),
                                    SessionInternalAllocatedTotal = s.Field<decimal?>("SessionInternalAllocatedTotal"),
                                    SessionInternalDeallocatedTotal = s.Field<decimal?>("SessionInternalDeallocatedTotal"),
                                    TaskUserAllocatedTotal = s.Field<decimal?>("TaskUserAllocatedTotal"),
                                    TaskUserDeallocatedTotal = s.Field<decimal?>("TaskUserDeallocatedTotal"),
                                    TaskInternalAllocatedTotal = s.Field<decimal?>("TaskInternalAllocatedTotal"),
                                    TaskInternalDeallocatedTotal = s.Field<decimal?>("TaskInternalDeallocatedTotal"),
                                    VersionStoreElapsedTime = s.Field<TimeSpan>("VersionStoreElapsedTime")
                                }).ToList();
                        }

                        // The cached list is the one later changed in place by FindBlocking and
                        // KillSQLSession.
                        HttpContext.Current.Cache.Insert(filterKey, cachedSessions, null, DateTime.Now.AddSeconds(Settings.Default.AssetSessionsCacheSeconds), Cache.NoSlidingExpiration);
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            }

            // Detected cached list
            List<SessionDetail> sessionSubset = null;

            // With a cached, full session list, resolve any leaders
            // case 1: query is Database and has search text
            if (filter == SessionsFilter.Database)
            {
                // For the Database filter the search term is also matched exactly against each
                // session's database name. Blocking chains are not built for this filter.
                sessionSubset = cachedSessions.FindAll(s => s.Database == searchTerm);
            }
            else // Default 
            {
                if (filter == SessionsFilter.BlockingChain)
                {
                    // BlockingChain returns only head blockers, meaning sessions that block others
                    // and are not blocked themselves. Each gets its chain built by FindBlocking.
                    // The result is sorted by spid and returned without paging.
                    sessionSubset = cachedSessions.FindAll(s => s.BlockedBy == null && s.Blocking != null && s.Blocking.Value);
                    sessionSubset.ForEach(s => FindBlocking(s, s, cachedSessions));
                    sessionSubset = sessionSubset.OrderBy(s => s.Spid).ToList();
                    totalCount = sessionSubset.Count();
                    return sessionSubset;
                }
                sessionSubset = cachedSessions;
                // For the other filters the whole list is kept, and head blockers also get their
                // chains built. This changes SessionDetail objects held in the cache.
                sessionSubset.FindAll(s => s.BlockedBy == null && s.Blocking != null && s.Blocking.Value).ForEach(s => FindBlocking(s, s, cachedSessions));
            }

            totalCount = sessionSubset.Count;

            int maxSize = Settings.Default.SessionsListPageSize;
            // One extra item marks a further page. Example: page size 20 and page 3 skip 40 and
            // take up to 21. If 21 come back, hasMore is true and the last one is dropped.
            // totalCount is the size before paging.
            List<SessionDetail> paginatedSessionSubset = sessionSubset.Skip((page - 1) * maxSize).Take(maxSize + 1).ToList();

            // There's another page to collect
            if (paginatedSessionSubset.Count() > maxSize)
            {
                hasMore = true;
                paginatedSessionSubset = paginatedSessionSubset.Take(maxSize).ToList();
            }
            return paginatedSessionSubset;
        }

        /// <summary>
        /// Finds the blocking.
        /// </summary>
        /// <param name="leader">The leader.</param>
        /// <param name="session">The session.</param>
        /// <param name="sessions">The sessions.</param>
        private static void FindBlocking(SessionDetail leader, SessionDetail session, List<SessionDetail> sessions)
        {
            // Walks the blocking tree down from a head blocker. The first check stops the walk
            // when it meets a blocked session with the head's own spid, giving it an empty list.
            if (session.BlockedBy != null && leader.Spid == session.Spid)
            {
                session.BlockingSessions = new List<SessionDetail>();
                return;
            }
            if (session.BlockedBy != null)
            {
                session.LeadBlocker = leader;
            }
            // Each session gets as BlockingSessions every session whose BlockedBy equals its spid,
            // and each blocked session below the head gets the head as LeadBlocker. Example: 5
            // blocks 7 and 7 blocks 9. Then 5 gets [7], 7 gets [9] with LeadBlocker 5, and 9 gets
            // [] with LeadBlocker 5.
            session.BlockingSessions = sessions.FindAll(s => s.BlockedBy != null && s.BlockedBy.Value == session.Spid);
            session.BlockingSessions.ForEach(s => FindBlocking(leader, s, sessions));
        }

        /// <summary>
        /// Gets the session detail.
        /// </summary>
        /// <param name="appId">The app id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="spid">The spid.</param>
        internal static SessionDetail GetSessionDetail(int appId, int assetId, SessionsFilter filter, int spid)
        {
            // For Active, Blocked and Blocking the session is looked up in the unfiltered list,
            // because GetSessions derives those lists without caching them. Other filters are read
            // from their own cached list with an empty search term.
            bool morphed = (filter == SessionsFilter.Active || filter == SessionsFilter.Blocked || filter == SessionsFilter.Blocking);

            string key = GenerateSessionInfoKey(appId, assetId, String.Empty, SessionsFilter.None);
            string filterKey = GenerateSessionInfoKey(appId, assetId, String.Empty, filter);
            string sessionKey = morphed ? key : filterKey;

            List<SessionDetail> sessions = null;
            bool more = false; int totalCount = 0;

            if (morphed)
            {
                GetSessions(appId, assetId, String.Empty, SessionsFilter.None, 1, out more, out totalCount);
            }
            else
            {
                GetSessions(appId, assetId, String.Empty, filter, 1, out more, out totalCount);
            }

            bool lockTaken = false;
            Object syncObj = null;
            try
            {
                syncObj = GetSyncObject(CacheItem.AssetSession, appId, assetId);
                Monitor.Enter(syncObj, ref lockTaken);
                sessions = HttpContext.Current.Cache[sessionKey] as List<SessionDetail>;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(syncObj);
            }

            // Null when no list was cached, for example after the server returned no rows.
            // SingleOrDefault returns null for an unknown spid.
            if (sessions == null)
            {
                return null;
            }

            return sessions.Where(s => s.Spid == spid).SingleOrDefault();
        }

        /// <summary>
        /// Gets the databases.
        /// </summary>
        /// <param name="appId">The app id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="page">The page.</param>
        /// <param name="hasMore">if set to <c>true</c> [has more].</param>
        internal static List<DatabaseDetail> GetDatabases(int appId, int assetId, string searchTerm, int page, out bool hasMore, out int totalDatabaseCount)
        {
            hasMore = false;
            totalDatabaseCount = 0;

            string key = GenerateDatabaseInfoKey(appId, assetId);
            string assetName = GetObjectName(assetId).Name;

            List<DatabaseDetail> databases = HttpContext.Current.Cache[key] as List<DatabaseDetail>;
            List<DatabaseDetail> results = null;

            // The full database list is fetched once per server and cached for
            // AssetDatabasesCacheSeconds. Searching, sorting and paging are done here on every
            // call.
            if (databases == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    syncObj = GetSyncObject(CacheItem.AssetDatabase, appId, assetId);
                    Monitor.Enter(syncObj, ref lockTaken);
                    if (databases == null)
                    {
                        using (DataTable result = ExecuteApplicationCommand<DataTable>(appId, "get-databases",
                                                                                   assetName, true))
                        {
                            // No rows return an empty list and cache nothing. The lock is still
                            // released by the finally.
                            if ((result == null) || (result.Rows.Count == 0))
                            {
                                return new List<DatabaseDetail>();
                            }
                            // id is incremented inside the projection, so databases get IDs 0, 1,
                            // 2 and so on in the order the server returned them. ToList runs the
                            // projection exactly once.
                            int id = 0;
                            // get all databases
                            results = result.AsEnumerable().Select(s => new DatabaseDetail
                                {
                                    ID = id++,
                                    Name = s.Field<string>("Name"),
                                    Status = s.Field<string>("Status"),
                                    Sessions = s.Field<int?>("Sessions"),
                                    State = s.Field<int?>("State"),
                                    Type = s.Field<string>("Type"),
                                    DataFileSize = s.Field<decimal?>("DataFileSize"),
                                    DataFilePctUsed = s.Field<float?>("DataFilePctUsed"),
                                    LogFileSize = s.Field<decimal?>("LogFileSize"),
                                    LogFilePctUsed = s.Field<float?>("LogFilePctUsed"),
                                    UserTables = s.Field<int?>("UserTables"),
                                    OldestOpenStart = s.Field<DateTime?>("OldestOpenStart"),
                                    LastBackup = s.Field<DateTime?>("LastBackup"),
                                    Transactions = s.Field<long?>("Transactions")
                                }).ToList();

                            // Cache it
                            HttpContext.Current.Cache.Insert(key, results, null, DateTime.Now.AddSeconds(Settings.Default.AssetDatabasesCacheSeconds), Cache.NoSlidingExpiration);
                            databases = results;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            }

            List<DatabaseDetail> databaseSubset = null;

            // Without a search term every database is kept. Otherwise a database matches when its
            // name or status contains the term, ignoring case. Example: "temp" matches "tempdb".
            if (string.IsNullOrEmpty(searchTerm))
            {
                databaseSubset = databases.ToList();
            }
            else
            {
                databaseSubset = databases.Where(db =>
                                                 db.Name.ToLower().Contains(searchTerm.ToLower()) ||
                                                 db.Status.ToLower().Contains(searchTerm.ToLower())).ToList();

            }

            // The total counts all matches before paging.
            totalDatabaseCount = databaseSubset.Count;
            int maxSize = Settings.Default.AssetDatabasesPageSize;
            // Sort works in place on the list it is given, which is always a copy: the cached list
            // is shared by all requests.
            databaseSubset.Sort((a, b) => (a.Name.CompareTo(b.Name)));
            // One extra item marks a further page. Example: page size 25 and page 2 skip 25 and
            // take up to 26.
            var databasePage = databaseSubset.Skip((page - 1) * maxSize).Take(maxSize + 1).ToList();

            // There's another page to collect
            if (databasePage.Count() > maxSize)
            {
                hasMore = true;
                databasePage = databasePage.Take(maxSize).ToList();
            }
            return databasePage;
        }

        /// <summary>
        /// Gets the database detail.
        /// </summary>
        /// <param name="appId">The app id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="dbName">Name of the db.</param>
        internal static DatabaseDetail GetDatabaseDetail(int appId, int assetId, string dbName)
        {
            // GetDatabases is called only so that the list is in the cache. The list is then read
            // under the same lock kind.
            string key = GenerateDatabaseInfoKey(appId, assetId);

            List<DatabaseDetail> databases = null;
            bool more = false; int totalCount = 0;

            GetDatabases(appId, assetId, "", 1, out more, out totalCount);

            bool lockTaken = false;
            Object syncObj = null;
            try
            {
                syncObj = GetSyncObject(CacheItem.AssetDatabase, appId, assetId);
                Monitor.Enter(syncObj, ref lockTaken);
                databases = HttpContext.Current.Cache[key] as List<DatabaseDetail>;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(syncObj);
            }

            if (databases == null)
            {
                return null;
            }

            // string.CompareTo is case-sensitive and culture-sensitive, so the name must match
            // exactly apart from culture rules. Null is returned when no database matches.
            return databases.Where(db => db.Name.CompareTo(dbName) == 0).SingleOrDefault();
        }

        /// <summary>
        /// Gets the database files details.
        /// </summary>
        /// <param name="appId">The app id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="dbName">Name of the db.</param>
        internal static List<DatabaseFileDetail> GetDatabaseFilesDetail(int appId, int assetId, string dbName)
        {
            object cachedDatabaseFileInfoSet;
            // Cached per server and database name for AssetDatabaseFilesCacheSeconds.
            // ClearAssetCache removes all such entries by prefix.
            string key = GenerateDatabaseFilesInfoKey(appId, assetId, dbName);
            string assetName = GetObjectName(assetId).Name;

            cachedDatabaseFileInfoSet = HttpContext.Current.Cache[key] as List<DatabaseFileDetail>;
            List<DatabaseFileDetail> databaseFilesDetail = null;

            if (cachedDatabaseFileInfoSet == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    syncObj = GetSyncObject(CacheItem.AssetDatabase, appId, assetId);
                    Monitor.Enter(syncObj, ref lockTaken);
                    if (cachedDatabaseFileInfoSet == null)
                    {
                        using (DataTable result = ExecuteApplicationCommand<DataTable>(appId, "get-databasefileinfo",
                                                                                   assetName, dbName))
                        {
                            if ((result == null) || (result.Rows.Count == 0))
                            {
                                return new List<DatabaseFileDetail>();
                            }
                            // The TempdbFileSize column fills TempdbSize, and a null TimeDelta
                            // becomes TimeSpan.Zero.
                            databaseFilesDetail = result.AsEnumerable().Select(s => new DatabaseFileDetail
                                {
                                    FilegroupName = s.Field<string>("FilegroupName"),
                                    LogicalFileName = s.Field<string>("LogicalFileName"),
                                    IsDataFile = s.Field<bool?>("IsDataFile"),
                                    DriveName = s.Field<string>("DriveName"),
                                    FilePath = s.Field<string>("FilePath"),
                                    GrowthLabel = s.Field<string>("GrowthLabel"),
                                    FreeSpaceOnDisk = s.Field<decimal?>("FreeSpaceOnDisk"),
                                    CurrentSize = s.Field<decimal?>("CurrentSize"),
                                    CurrentUsedSize = s.Field<decimal?>("CurrentUsedSize"),
                                    CurrentFreeSize = s.Field<decimal?>("CurrentFreeSize"),
                                    CurrentPotentialFreeSize = s.Field<decimal?>("CurrentPotentialFreeSize"),
                                    MaximumPotentialFileSize = s.Field<decimal?>("MaximumPotentialFileSize"),
                                    PercentUsed = s.Field<float?>("PercentUsed"),
                                    PercentFull = s.Field<float?>("PercentFull"),
                                    PercentFreePotential = s.Field<float?>("PercentFreePotential"),
                                    PercentFreeCurrent = s.Field<float?>("PercentFreeCurrent"),
                                    ExpansionSpace = s.Field<decimal?>("ExpansionSpace"),
                                    InternalObjectsSpace = s.Field<decimal?>("InternalObjectsSpace"),
                                    MixedExtentsSpace = s.Field<decimal?>("MixedExtentsSpace"),
                                    UnallocatedSpace = s.Field<decimal?>("UnallocatedSpace"),
                                    UserObjectsSpace = s.Field<decimal?>("UserObjectsSpace"),
                                    VersionStoreSpace = s.Field<decimal?>("VersionStoreSpace"),
                                    TempdbSize = s.Field<decimal?>("TempdbFileSize"),
                                    VersionStoreCleanupKilobytes = s.Field<decimal?>("VersionStoreCleanupKilobytes"),
                                    VersionStoreGenerationKilobytes = s.Field<decimal?>("VersionStoreGenerationKilobytes"),
                                    TimeDelta = (s["TimeDelta"] == DBNull.Value
                                                     ? TimeSpan.Zero
                                                     : s.Field<TimeSpan>("TimeDelta"))
                                }).ToList();
                            HttpContext.Current.Cache.Insert(key, databaseFilesDetail, null, DateTime.Now.AddSeconds(Settings.Default.AssetDatabaseFilesCacheSeconds), Cache.NoSlidingExpiration);
                            cachedDatabaseFileInfoSet = databaseFilesDetail;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            }

            return (List<DatabaseFileDetail>)cachedDatabaseFileInfoSet;
        }

        #endregion

        #region Query Templates

        /// <summary>
        /// Gets the database list.
        /// </summary>
        /// <param name="appId">The application id.</param>
        /// <param name="instanceName">Name of the instance.</param>
        internal static IDictionary<String, Boolean> GetDatabaseList(Int32 appId, String instanceName)
        {
            // The command gets the instance name and two true flags, and its result is cast to a
            // string-to-bool dictionary.
            return ExecuteApplicationCommand<IDictionary<String, Boolean>>(appId, "get-databaselist", new Object[] { instanceName, true, true} );
        }

        /// <summary>
        /// Gets the query templates.
        /// </summary>
        /// <returns></returns>
        internal static IList<QueryTemplate> GetQueryTemplates()
        {
            // The static list is reloaded from the cache on every call. When the entry has
            // expired, templates from every application are gathered again under one
            // QueryTemplates lock that all users share.
            queryTemplates = (List<QueryTemplate>)HttpContext.Current.Cache.Get(QUERYTEMPLATESKEY);
            if (queryTemplates == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    syncObj = GetSyncObject(CacheItem.QueryTemplates, null);
                    Monitor.Enter(syncObj, ref lockTaken);
                    ConcurrentBag<QueryTemplate> threadSafeQueryTemplates = new ConcurrentBag<QueryTemplate>();

                    IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
                    bool more = false;
                    List<IDirectoryObject> applications = service.GetDirectory<DefaultDirectoryObjectFactoryEx>(null, DirectoryType.Applications, null, null, null, out more);
                    // Templates from all applications are loaded in parallel into a concurrent
                    // bag. An application that fails is logged and left out, so the list can be
                    // partial. The workers have no HttpContext, so the error log's application is
                    // taken here.
                    HttpApplication httpApplication = HttpContext.Current.ApplicationInstance;
                    Parallel.ForEach(
                        applications, 
                        application =>
                        {
                            try
                            {
                                // Each template row becomes a QueryTemplate tagged with its
                                // application's id. Templates are identified by application id and
                                // template id together, as GetQueryText shows.
                                using (DataTable templates = GetQueryTemplates(application.Id))
                                {
                                    foreach (DataRow template in templates.Rows)
                                    {
                                        threadSafeQueryTemplates.Add(new QueryTemplate()
                                                                         {
                                                                             ApplicationId = application.Id, 
                                                                             TemplateId = (int)template["ScriptID"], 
                                                                             Name = template["Name"] as String, 
                                                                             QueryText = template["ScriptText"] as String
                                                                         });
                                    }
                                } // using DataTable
                            } 
                            catch(Exception e)
                            {
                                // The failure is logged and the application is skipped, so the
                                // list can be incomplete.
                                ErrorSignal.Get(httpApplication).Raise(e);
                            }
                       });
                    
                    // now that its safely in sync land we can sort it in alphabetical order
                    queryTemplates = threadSafeQueryTemplates.OrderBy(t => t.Name).ToList();

                    // now that the query has been assured of execution result and appropriate results loaded, save it to the cache for faster response
                    HttpContext.Current.Cache.Insert(QUERYTEMPLATESKEY, queryTemplates, null, DateTime.Now.AddSeconds(Settings.Default.QueryTemplateCacheSeconds), Cache.NoSlidingExpiration);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            }

            return queryTemplates;
        }
                
        /// <summary>
        /// Gets the query templates.
        /// </summary>
        /// <param name="appId">The app id.</param>
        private static DataTable GetQueryTemplates(int appId)
        {
            DataTable templates = null;
            templates = ExecuteApplicationCommand<DataTable>(appId, "get-querytemplates");
            return templates;
        }

        /// <summary>
        /// Gets the query text.
        /// </summary>
        /// <param name="appId">The app id.</param>
        /// <param name="templateId">The template id.</param>
        internal static String GetQueryText(int appId, int templateId)
        {
            // Searches the static list loaded by GetQueryTemplates. If that list is not loaded, or
            // nothing matches, a placeholder text is returned instead of null.
            string queryText = string.Empty;

            if (queryTemplates != null)
            {
                queryText = queryTemplates.Where(t => t.ApplicationId == appId && t.TemplateId == templateId).Select(t => t.QueryText).SingleOrDefault();
            }

            if (String.IsNullOrEmpty(queryText))
            {
                queryText = "[Query not found (possibly deleted)]";
            }

            return queryText;
        }

        /// <summary>
        /// Saves the query template.
        /// </summary>
        /// <param name="appId">The app id.</param>
        /// <param name="templateId">The template id.</param>
        /// <param name="name">The name.</param>
        /// <param name="query">The query.</param>
        internal static void SaveQueryTemplate(int appId, int templateId, string name, string query)
        {
            // The server copy is saved first. The cached entry changes only when the command
            // returns without throwing.
            ExecuteApplicationCommand<DataTable>(appId, "save-querytemplate", templateId, name, query);

            if (queryTemplates != null)
            {
                // The name and query text are updated in memory as they are saved on the server.
                queryTemplates.Where(t => t.ApplicationId == appId && t.TemplateId == templateId).ToList().ForEach(t => { t.Name = name; t.QueryText = query; });
                // Reinserting resets the expiry, so the edited list lives for another
                // QueryTemplateCacheSeconds.
                HttpContext.Current.Cache.Insert(QUERYTEMPLATESKEY, queryTemplates, null, DateTime.Now.AddSeconds(Settings.Default.QueryTemplateCacheSeconds), Cache.NoSlidingExpiration);
            }
        }

        internal static IList<QueryTemplate> SaveQueryTemplateAs(string name, string query, out int appId, out int templateId)
        {
            // The out ids stay -1 unless a server save succeeds. In demo mode they also stay -1.
            appId = -1;
            templateId = -1;

            if (String.IsNullOrWhiteSpace(name))
            {
                throw new UIProcessException(UIProcessExceptionType.UnableToSaveQueryTemplate, "No template name was specified.");
            }
            if (String.IsNullOrWhiteSpace(query))
            {
                throw new UIProcessException(UIProcessExceptionType.UnableToSaveQueryTemplate, "The query contains no text.");
            }

            // In demo mode the template is added only in memory, with application id 1 and the
            // list count plus one as its id. Example: with 12 templates the new one gets id 13.
            if (Settings.Default.IsInDemoMode)
            {
                if (queryTemplates == null)
                {
                    throw new UIProcessException(UIProcessExceptionType.UnableToSaveQueryTemplate, "There is no query template collection to store the query template.");
                }
                queryTemplates.Add(new QueryTemplate() { ApplicationId = 1, TemplateId = queryTemplates.Count + 1, Name = name, QueryText = query });
                queryTemplates = queryTemplates.OrderBy(t => t.Name).ToList();

                HttpContext.Current.Cache.Insert(QUERYTEMPLATESKEY, queryTemplates, null, DateTime.Now.AddSeconds(Settings.Default.QueryTemplateCacheSeconds), Cache.NoSlidingExpiration);
                return queryTemplates;
            }

            // Find an application and save it to the most recent application context.
            IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
            bool more = false;
            List<IDirectoryObject> applications = service.GetDirectory<DefaultDirectoryObjectFactoryEx>(null, DirectoryType.Applications, null, null, null, out more);

            if (applications.Count > 0)
            {
                // The server returns the new template's id, which is cast to int.
                appId = applications.First().Id;
                templateId = ExecuteApplicationCommand<int>(appId, "save-querytemplate-new", name, query);

                // If the static list was never loaded, the template is already saved on the server
                // but the method still throws. The out ids then hold the saved values.
                if (queryTemplates != null)
                {
                    queryTemplates.Add(new QueryTemplate() { ApplicationId = appId, TemplateId = templateId, Name = name, QueryText = query});
                    queryTemplates = queryTemplates.OrderBy(t => t.Name).ToList();

                    HttpContext.Current.Cache.Insert(QUERYTEMPLATESKEY, queryTemplates, null, DateTime.Now.AddSeconds(Settings.Default.QueryTemplateCacheSeconds), Cache.NoSlidingExpiration);
                    return queryTemplates;
                }
                throw new UIProcessException(UIProcessExceptionType.UnableToSaveQueryTemplate, "There is no query template collection to store the query template.");
            }
            throw new UIProcessException(UIProcessExceptionType.UnableToSaveQueryTemplate, "There are no applications available to store the query template.");
        }

        /// <summary>
        /// Deletes the query template by the id from the resident app server.
        /// </summary>
        /// <remarks>
        /// SQDM-15825 : Moved delete logic to external function for use in deleting query template from mobile web UI.
        /// </remarks>
        internal static void DeleteQueryTemplate(int appId, int templateId)
        {
            // In demo mode only the in-memory entry is removed.
            if (!Settings.Default.IsInDemoMode)
            {
                ExecuteApplicationCommand<DataTable>(appId, "delete-querytemplate", templateId);
            }
            if (queryTemplates != null)
            {
                // Matches are copied with ToList before removal, since removing items from a list
                // while enumerating it throws.
                queryTemplates.Where(t => t.ApplicationId == appId && t.TemplateId == templateId).ToList().ForEach(t => queryTemplates.Remove(t));
                HttpContext.Current.Cache.Insert(QUERYTEMPLATESKEY, queryTemplates, null, DateTime.Now.AddSeconds(Settings.Default.QueryTemplateCacheSeconds), Cache.NoSlidingExpiration);
            }
        }

        /// <summary>
        /// Runs the SQL query.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="database">The database.</param>
        /// <param name="query">The query.</param>
        /// <param name="rowCount">The row count.</param>
        /// <param name="returnData">if set to <c>true</c> [return data].</param>
        internal static RunQueryResultsModel RunQuery(int applicationId, int assetId, string database, string query, int? rowCount, bool returnData)
        {
            // The query text is stored under the user's last-query key before parsing.
            // GetLastRunQuery therefore returns it even when parsing or execution fails.
            string cacheKey = GenerateLastRunQueryKey();

            HttpContext.Current.Cache.Remove(cacheKey);
            HttpContext.Current.Cache.Insert(cacheKey, query, null, DateTime.Now.AddSeconds(Settings.Default.LastRunQueryCacheSeconds), Cache.NoSlidingExpiration);

            IList<ParseError> errors;
            // TSql100Parser is the ScriptDom parser for the SQL Server 2008 grammar. With
            // initialQuotedIdentifiers true, double-quoted text is read as an identifier.
            TSql100Parser parser = new TSql100Parser(initialQuotedIdentifiers: true);
            TSqlScript script;
            using (StringReader sr = new StringReader(query))
            {
                script = parser.Parse(sr, out errors) as TSqlScript;
            }

            // Parse errors are joined into one message with no separator and returned in the model
            // instead of thrown. No batch runs.
            if (errors.Count > 0)
            {
                string error = string.Empty;
                errors.ToList().ForEach(e => error += e.Message);
                return new RunQueryResultsModel() { Error = new UIProcessException(UIProcessExceptionType.UnableToExecuteSQLQuery, error) };
            }

            RunQueryResultsModel result = new RunQueryResultsModel()
                                              {
                                                  Duration = new TimeSpan(0),
                                                  RowsAffected = 0
                                              };

            string adhocQuery;
            int count = 0;
            // The parser splits the script into batches at GO, and each batch is sent as its own
            // command.
            foreach (TSqlBatch batch in script.Batches)
            {
                // Each batch gets a header comment with the user, the browser's user agent, the
                // UTC time and its position, e.g. "Batch: 2 of 3".
                adhocQuery = string.Format("-- <User: {0}> <Agent: {1}> <Time: {2}> <Batch: {3} of {4}>\r\n", SessionHandler.CurrentUserName, HttpContext.Current.Request.ServerVariables["HTTP_USER_AGENT"], DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), ++count, script.Batches.Count);
                
                // A database other than "USE_DEFAULT" adds a USE line. Any ] in the name is
                // doubled so the name stays inside the brackets. Example: "a]b" becomes USE
                // [a]]b].
                if (!String.IsNullOrEmpty(database) && String.Compare(database, "USE_DEFAULT") != 0)
                {
                    adhocQuery += String.Format("USE [{0}]\r\n", database.Replace("]", "]]"));
                }
                // SET ROWCOUNT limits the rows each statement in the batch returns or affects. A
                // null rowCount uses 10.
                adhocQuery += String.Format("SET ROWCOUNT {0}\r\n", rowCount ?? 10);
                // The batch text is cut from the original query at the offsets the parser
                // recorded.
                adhocQuery += query.Substring(batch.StartOffset, batch.FragmentLength);

                object[] execResult = ExecuteApplicationCommand<object[]>(applicationId, ADHOCQUERYCOMMAND, GetObjectName(assetId).Name, adhocQuery, returnData);
                // A one-element result is a failure that carries the exception. Otherwise element
                // 0 is the duration, 1 the rows affected and 3 the data set; element 2 is not
                // read.
                if (execResult.Length != 1)
                {
                    TimeSpan? duration = execResult[0] as TimeSpan?;
                    if (duration.HasValue)
                    {
                        // Durations add up across batches. Example: 120 ms and 80 ms give 200 ms.
                        result.Duration = result.Duration.Value.Add(duration.Value);
                    }
                    int? rowsAffected = execResult[1] as int?;
                    if (rowsAffected.HasValue)
                    {
                        result.RowsAffected = result.RowsAffected + rowsAffected;
                    }
                    DataSet resultSet = execResult[3] as DataSet;
                    if (resultSet != null)
                    {
                        // The first batch that returns data sets the list with one entry per
                        // table. Each later batch appends all its rows, from every table, as one
                        // extra entry.
                        if (result.ResultSet == null)
                        {
                            result.ResultSet = resultSet.Tables.Cast<DataTable>().Select(table => ConvertDataTableToEnumerable(table)).ToList();
                        }
                        else
                        {
                            result.ResultSet.Add(resultSet.Tables.Cast<DataTable>().Select(table => ConvertDataTableToEnumerable(table)).SelectMany(t => t));
                        }
                    }
                }
                else
                {
                    // Execution stops at the first failed batch. Results of earlier batches are
                    // dropped, and nothing is cached as the last result.
                    Exception ex = execResult[0] as Exception ?? new UIProcessException(UIProcessExceptionType.UnableToExecuteSQLQuery, "Invalid query results. No exception was reported.");
                    return new RunQueryResultsModel() { Error = new UIProcessException(UIProcessExceptionType.UnableToExecuteSQLQuery, ex.Message, ex) };
                }
            }

            // The results are cached per user for LastRunQueryCacheSeconds, so
            // GetLastRunQueryResults can show them again.
            cacheKey = GenerateLastRunQueryResultsKey();
            HttpContext.Current.Cache.Remove(cacheKey);
            HttpContext.Current.Cache.Insert(cacheKey, result, null, DateTime.Now.AddSeconds(Settings.Default.LastRunQueryCacheSeconds), Cache.NoSlidingExpiration);
            return result;
        }

        private static IEnumerable<Object> ConvertDataTableToEnumerable(DataTable table)
        {
            // Each row becomes a dictionary from column name to value, and DBNull values are kept
            // as they are.
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();

            foreach (DataRow row in table.Rows)
            {
                string[] columnNames = new String[table.Columns.Count];
                Dictionary<string, object> r = new Dictionary<string, object>();
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    if (columnNames[j] == null)
                    {
                        columnNames[j] = table.Columns[j].ColumnName;
                    }
                    r[columnNames[j]] = row[j];
                }
                rows.Add(r);
            }

            // Select is lazy, so new DynamicRecord wrappers are created each time the sequence is
            // enumerated.
            return rows.Select(r => new DynamicRecord(r));
        }

        /// <summary>
        /// Gets the last result of RunQuery.
        /// </summary>
        /// <returns></returns>
        internal static string GetLastRunQuery()
        {
            // Returns null after the entry expires or when this user has run nothing.
            return HttpContext.Current.Cache.Get(GenerateLastRunQueryKey()) as string;
        }

        /// <summary>
        /// Gets the results of the query run.
        /// </summary>
        /// <returns></returns>
        internal static RunQueryResultsModel GetLastRunQueryResults()
        {
            return HttpContext.Current.Cache.Get(GenerateLastRunQueryResultsKey()) as RunQueryResultsModel;
        }


        /// <summary>
        /// Gets the assets that are assigned to a user
        /// </summary>
        /// <param name="applicationId">The application id to get assets on.  Percedence over updateRightsOnly.</param>
        /// <param name="updateRightsOnly">if set to <see langword="true"/> [update rights only].</param>
        /// <returns>
        /// A list of assets for use based upon sorting criteria and paging.
        /// </returns>
        internal static List<AssetStatusInfo> GetUserAssets(int? applicationId = null, bool? updateRightsOnly = null)
        {
            // A null applicationId matches every application. With updateRightsOnly true, only
            // permissions whose Rights are None or Update pass. Null or false applies no rights
            // filter.
            List<int> userAssets = GetUserPermission()
                    .Where(
                        a =>
                        a.AppId == (applicationId ?? a.AppId) &&
                        (!updateRightsOnly.HasValue || !updateRightsOnly.Value || updateRightsOnly.Value && (a.Rights == Newsfeed.Shared.DataModel.Permission.None || a.Rights == Newsfeed.Shared.DataModel.Permission.Update))

                    ).Select(a => a.AssetId).Distinct().ToList();

            List<AssetStatusInfo> assetStatusInfoList =  assetStatusInfos.Values.Where(s => userAssets.Contains(s.AssetId)).ToList();

            // Assets without a polled status are added as entries holding only id, name and alias.
            // Every permitted asset therefore appears once, whether or not the background loop has
            // reached it.
            return assetStatusInfoList.Concat(userAssets.Except(assetStatusInfoList.Select(a => a.AssetId)).Select(a => new AssetStatusInfo
            {
                AssetId = a,
                Name = GetObjectName(a).Name,
                Alias = GetObjectName(a).Alias
            })).ToList();
        }

        /// <summary>
        /// Checks the authorization of a user to either read or write to an application and returns the result
        /// </summary>
        /// <param name="applicationId">Identifier for the application.</param>
        /// <param name="assetId">Identifier for the asset.</param>
        /// <param name="updateRightsOnly">if set to <see langword="true"/> [update rights only].</param>
        /// <returns>
        /// <see langword="true"/> if the user has access to the asset for the given access level; otherwise <see langword="false"/>.
        /// </returns>
        public static bool IsUserAuthorizedForAsset(int applicationId, int assetId, bool updateRightsOnly = false)
        {
            // True when any cached permission matches both ids and, when updateRightsOnly is set,
            // has Rights None or Update. Disabled entries never appear, because GetUserPermission
            // drops them.
            return GetUserPermission()
                        .Any(a =>
                             a.AppId == applicationId &&
                             a.AssetId == assetId &&
                             (!updateRightsOnly || (updateRightsOnly && (a.Rights == Newsfeed.Shared.DataModel.Permission.None || a.Rights == Newsfeed.Shared.DataModel.Permission.Update)))
                        );
        }

        internal static SQLServerVersion GetSQLServerVersion(int applicationId, int assetId)
        {
            SQLServerVersion version;

            // The default is SQL2008 unless the overview's Version contains the 2005 or 2000 text.
            // 2000 is tested last, so it wins if both appear.
            if(!assetSQLServerVersions.TryGetValue(assetId, out version))
            {
                AssetOverview assetOverview = GetAssetOverview(applicationId: applicationId, assetId: assetId);
                version = SQLServerVersion.SQL2008;

                var strVersion = assetOverview.Properties["Version"];

                if (strVersion.Contains(STRSQLSERVER2005))
                {
                    version = SQLServerVersion.SQL2005;
                }
                if (strVersion.Contains(STRSQLSERVER2000))
                {
                    version = SQLServerVersion.SQL2000;
                }

                // Stored per asset id only, ignoring the application id, and kept until the
                // process ends.
                assetSQLServerVersions.AddOrUpdate(assetId, version, (k, v) => v = version);
            }

            return version;
        }
        #endregion
        #region Service Layer
        /// <summary>
        /// Gets the service reference.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private static T GetServiceReference<T>() where T : IServiceBase
        {
            // All service calls go through here using the NewsServiceEndpoint setting.
            return Broker.GetServiceReference<T>(Settings.Default.NewsServiceEndpoint);
        }
        #endregion

        #region Encryption
        /// <summary>
        /// Encrypts the specified application type.
        /// </summary>
        /// <param name="applicationType">Type of the application.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static byte[] Encrypt(ApplicationType applicationType, string value)
        {
            // The key is fetched from the service on every call, so each encryption also costs one
            // service call.
            return ClientEncryption.EncryptString(GetPublicKey(applicationType), value);
        }

        /// <summary>
        /// Decrypts the specified application type.
        /// </summary>
        /// <param name="applicationType">Type of the application.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static string Decrypt(ApplicationType applicationType, Byte[] value)
        {
            // Uses the key from GetPublicKey, as Encrypt does.
            return ClientEncryption.DecryptString(GetPublicKey(applicationType), value);
        }

        /// <summary>
        /// Gets the public key.
        /// </summary>
        /// <param name="applicationType">Type of the application.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        private static string GetPublicKey(ApplicationType applicationType)
        {
            // Only NewsService is supported. Any other type throws NotImplementedException.
            switch (applicationType)
            {
                case ApplicationType.NewsService:
                    IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
                    return service.GetServicePublicKey();
                default:
                    throw new NotImplementedException();
            }
        }
        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the asset active alerts.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <returns></returns>
        private static List<Alert> GetAssetActiveAlerts(int applicationId, int assetId)
        {
            // Cached per server for AssetAlertsCacheSeconds. The internal overloads above filter
            // this shared list with LINQ, which builds new lists and leaves the cached one
            // unchanged.
            string alertsKey = GenerateAlertKey(applicationId, assetId);
            object cachedAlerts = HttpContext.Current.Cache[alertsKey];
            List<Alert> alerts = null;

            if (cachedAlerts == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    syncObj = GetSyncObject(CacheItem.AssetAlerts, applicationId, assetId);
                    Monitor.Enter(syncObj, ref lockTaken);
                    cachedAlerts = HttpContext.Current.Cache[alertsKey];
                    // The command gets the server name and two nulls. Severity goes through
                    // TranslateToAlertStatus, Category through ParseCategory, and StateEvent
                    // through TranslateToAlertStatusChange. A StateEvent code that
                    // TranslateToAlertStatusChange does not list throws and fails the whole load.
                    if (cachedAlerts == null)
                    {
                        // Execute the application command
                        using (DataTable result = ExecuteApplicationCommand<DataTable>(applicationId, GETASSETACTIVEALERTSCOMMAND, new Object[] { GetObjectName(assetId).Name, null, null }))
                        {
                            // Retrieve the important details we need from the result set
                            alerts = result.AsEnumerable().Select(a => new Alert
                            {
                                Id = a.Field<long>("AlertID"),
                                Heading = a.Field<string>("Heading"),
                                Message = a.Field<string>("Message"),
                                Occurred = a.Field<DateTime>("UTCOccurrenceDateTime"),
                                Status = TranslateToAlertStatus(a.Field<byte>("Severity")),
                                Server = a.Field<string>("InstanceName"),
                                Database = a.Field<string>("DatabaseName"),
                                MetricName = a.Field<string>("MetricName"),
                                Category = ParseCategory(a.Field<string>("Category")),
                                StateEventDescription = a.Field<string>("StateEventDesc"),
                                AlertStatusChange = TranslateToAlertStatusChange(a.Field<Byte>("StateEvent"))
                            }).ToList();

                            // Cache the data
                            HttpContext.Current.Cache.Insert(alertsKey, alerts, null, DateTime.Now.AddSeconds(Settings.Default.AssetAlertsCacheSeconds), Cache.NoSlidingExpiration);
                            cachedAlerts = alerts;

                        } // dispose Result
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            }

            alerts = (List<Alert>)cachedAlerts;

            return alerts;
        }

        /// <summary>
        /// Parses the category.
        /// </summary>
        /// <param name="categoryString">The category string.</param>
        /// <returns></returns>
        private static AlertCategory ParseCategory(String categoryString)
        {
            // A name that parses as an AlertCategory keeps that value. Anything else, including
            // null, becomes Custom. Enum.TryParse is case-sensitive here and also accepts numeric
            // strings.
            AlertCategory category = AlertCategory.All;
            if (Enum.TryParse<AlertCategory>(categoryString, out category))
            {
                return category;
            }
            return AlertCategory.Custom;
        }

        /// <summary>
        /// Translates to storyorder.
        /// </summary>
        /// <param name="feedView">The feed view.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        private static StoryOrder TranslateToStoryOrder(this FeedView feedView)
        {
            // Asset maps to ByDatabase. Any view not listed throws NotSupportedException.
            switch (feedView)
            {
                case FeedView.All:
                    return StoryOrder.ByDateCreated;
                case FeedView.Application:
                    return StoryOrder.ByApplication;
                case FeedView.People:
                    return StoryOrder.ByPeople;
                case FeedView.Asset:
                    return StoryOrder.ByDatabase;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Translates to mostrecentfilter.
        /// </summary>
        /// <param name="feedView">The feed view.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        private static MostRecentFilter TranslateToMostRecentFilter(this FeedView feedView)
        {
            // People maps to Users and Asset to Database. Any view not listed throws
            // NotSupportedException.
            MostRecentFilter filter = MostRecentFilter.All;

            switch (feedView)
            {
                case FeedView.All:
                    filter = MostRecentFilter.All;
                    break;
                case FeedView.Application:
                    filter = MostRecentFilter.Application;
                    break;
                case FeedView.People:
                    filter = MostRecentFilter.Users;
                    break;
                case FeedView.Asset:
                    filter = MostRecentFilter.Database;
                    break;
                default:
                    throw new NotSupportedException();
            }
            return filter;
        }

        /// <summary>
        /// Translates to wallfilter.
        /// </summary>
        /// <param name="wallView">The wall view.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        private static WallFilter TranslateToWallFilter(this WallView wallView)
        {
            // Only Everyone and ObjectOnly are mapped. Any other value throws.
            WallFilter filter = WallFilter.Everyone;

            switch (wallView)
            {
                case WallView.Everyone:
                    filter = WallFilter.Everyone;
                    break;
                case WallView.ObjectOnly:
                    filter = WallFilter.ObjectOnly;
                    break;
                default:
                    throw new NotSupportedException();
            }
            return filter;
        }

        /// <summary>
        /// Translates to activityfilter.
        /// </summary>
        /// <param name="storyFilter">The story filter.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        private static ActivityFilter TranslateToActivityFilter(this StoryFilter storyFilter)
        {
            // Comments select Popsicles, Updates select ActivityMessages and All selects Both.
            ActivityFilter activityFilter = ActivityFilter.Both;

            switch (storyFilter)
            {
                case StoryFilter.All:
                    activityFilter = ActivityFilter.Both;
                    break;
                case StoryFilter.Comments:
                    activityFilter = ActivityFilter.Popsicles;
                    break;
                case StoryFilter.Updates:
                    activityFilter = ActivityFilter.ActivityMessages;
                    break;
                default:
                    throw new NotSupportedException();
            }
            return activityFilter;
        }

        /// <summary>
        /// Translates to assetstatus.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        private static AssetStatus TranslateToAssetStatus(int? status, bool isInMaintenanceMode = false)
        {
            // Null counts as 0. 0 and 1 give Normal, 2 gives Information, 4 Warning and 8
            // Critical, and any other value stays Normal.
            AssetStatus s = AssetStatus.Normal;

            switch (status ?? 0)
            {
                case 0:
                case 1:
                    s = AssetStatus.Normal;
                    break;
                case 2:
                    s = AssetStatus.Information;
                    break;
                case 4:
                    s = AssetStatus.Warning;
                    break;
                case 8:
                    s = AssetStatus.Critical;
                    break;
            }

            // Maintenance overrides every severity. Example: 8 with the flag set gives
            // Maintenance.
            if (isInMaintenanceMode)
            {
                s = AssetStatus.Maintenance;
            }

            return s;
        }

        /// <summary>
        /// Translates to alertstatus.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        private static AlertStatus TranslateToAlertStatus(byte status)
        {
            // Uses the same codes as TranslateToAssetStatus, but takes a byte and returns
            // Informational for 2. Unlisted values give Normal.
            switch (status)
            {
                case 0:
                case 1:
                    return AlertStatus.Normal;
                case 2:
                    return AlertStatus.Informational;
                case 4:
                    return AlertStatus.Warning;
                case 8:
                    return AlertStatus.Critical;
                default:
                    return AlertStatus.Normal;
            }
        }

        #region Caching

        /// <summary>
        /// Generates the alert key.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <returns></returns>
        private static string GenerateAlertKey(int applicationId, int assetId)
        {
            // Keys join the prefix and ids with "|". Example: application 3 and asset 12 give
            // "AssetAlert|3|12".
            return ALERTKEY + "|" + applicationId + "|" + assetId;
        }

        /// <summary>
        /// Generates the metric key.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <returns></returns>
        private static string GenerateMetricKey(int applicationId, int assetId)
        {
            return ASSETMETRICKEY + "|" + applicationId + "|" + assetId;
        }

        /// <summary>
        /// Generates the agent info key.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <returns></returns>
        private static string GenerateAgentInfoKey(int applicationId, int assetId)
        {
            return ASSETAGENTINFOKEY + "|" + applicationId + "|" + assetId;
        }

        /// <summary>
        /// Generates the session info key.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="searchterm">The searchterm.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        private static string GenerateSessionInfoKey(int applicationId, int assetId, string searchterm, SessionsFilter filter)
        {
            // The search term and the filter's int value are part of the key, so each combination
            // is cached separately.
            return ASSETSESSIONINFOKEY + "|" + applicationId + "|" + assetId + "|" + searchterm + "|" + ((int)filter).ToString();
        }

        /// <summary>
        /// Generates the database info key.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <returns></returns>
        private static string GenerateDatabaseInfoKey(int applicationId, int assetId)
        {
            return ASSETDATABASEINFOKEY + "|" + applicationId + "|" + assetId;
        }

        /// <summary>
        /// Generates the database files info key.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="dbName">Name of the db.</param>
        /// <returns></returns>
        private static string GenerateDatabaseFilesInfoKey(int applicationId, int assetId, string dbName)
        {
            // The database name is the last part of the key, so the files of each database are
            // cached separately.
            return ASSETDATABASEFILESINFOKEY + "|" + applicationId + "|" + assetId + "|" + dbName;
        }

        /// <summary>
        /// Generates the last run query key.
        /// </summary>
        /// <returns></returns>
        private static string GenerateLastRunQueryKey()
        {
            // Must maintain specificity between single users on the same box
            return LASTRUNQUERYKEY + "|" + SessionHandler.CurrentUserId;
        }

        /// <summary>
        /// Generates the last run query results key.
        /// </summary>
        /// <returns></returns>
        private static string GenerateLastRunQueryResultsKey()
        {
            // Must maintain specificity between single users on the same box
            return LASTRUNQUERYRESULTSKEY + "|" + SessionHandler.CurrentUserId;
        }

        /// <summary>
        /// Removes the SQL session cache items.
        /// </summary>
        private static void RemoveSessionCacheItems()
        {
            // Removes the session lists of every server, not only one.
            RemoveCacheItems(ASSETSESSIONINFOKEY);
        }

        /// <summary>
        /// Removes the database cache items.
        /// </summary>
        private static void RemoveDatabaseCacheItems()
        {
            // Removes the file details of every server and database.
            RemoveCacheItems(ASSETDATABASEFILESINFOKEY);
        }

        private static void RemoveCacheItems(string keyPrefix)
        {
            // Matching keys are collected first and removed afterwards, so the cache is not
            // changed while it is being enumerated.
            IDictionaryEnumerator enumerator = HttpContext.Current.Cache.GetEnumerator();
            List<string> keys = new List<string>();
            while (enumerator.MoveNext())
            {
                if (((String)enumerator.Key).StartsWith(keyPrefix))
                {
                    keys.Add((String)enumerator.Key);
                }
            }
            foreach (string key in keys)
            {
                HttpContext.Current.Cache.Remove(key);
            }
        }

        private static List<T> GetCacheItemsByKeyPrefix<T>(string keyPrefix)
        {
            // Returns the cached objects themselves, not copies, so changes a caller makes, as
            // KillSQLSession does, are visible in the cache. The cast throws InvalidCastException
            // if a matching key holds another type. The list is empty, never null, when nothing
            // matches.
            IDictionaryEnumerator enumerator = HttpContext.Current.Cache.GetEnumerator();
            List<T> items = new List<T>();
            while (enumerator.MoveNext())
            {
                if (((String)enumerator.Key).StartsWith(keyPrefix))
                {
                    items.Add((T)enumerator.Value);
                }
            }
            return items;
        }
       
        #endregion

        #region Asset Overview

        /// <summary>
        /// Translates to alertstatuschange.
        /// </summary>
        /// <param name="statusChange">The status change.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentOutOfRangeException">statusChange</exception>
        private static AlertStatusChange TranslateToAlertStatusChange(Byte statusChange)
        {
            // Several codes share a result. A code that is not listed throws
            // ArgumentOutOfRangeException, which fails the alert load in GetAssetActiveAlerts.
            switch (statusChange)
            {
                case 18:
                case 83:
                    return AlertStatusChange.RaisedToWarning;
                case 19:
                    return AlertStatusChange.RaisedToInfo;
                case 20:
                case 36:
                    return AlertStatusChange.RaisedToCritical;
                case 65:
                case 33:
                case 81:
                    return AlertStatusChange.LoweredToOK;
                case 34:
                    return AlertStatusChange.RemainedWarning;
                case 35:
                case 67:
                    return AlertStatusChange.LoweredToInfo;
                case 66:
                    return AlertStatusChange.LoweredToWarning;
                case 68:
                case 84:
                    return AlertStatusChange.RemainedCritical;
                case 82:
                    return AlertStatusChange.RemainedInfo;
                default:
                    throw new ArgumentOutOfRangeException("statusChange");
            }
        }

        /// <summary>
        /// Converts to double.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        private static double? ConvertToDouble(Object s)
        {
            // Parses the value's text with the current culture, so a boxed number round-trips
            // through ToString. Null or unparseable text gives null. Example: "12.5" gives 12.5
            // under a culture that uses a dot as the decimal separator.
            double val = 0;
            if (s != null && Double.TryParse(s.ToString(), out val))
            {
                return val;
            }
            return null;
        }

        /// <summary>
        /// Adjusts the metric value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static double? AdjustMetricValue(double? value, MetricType type)
        {
            // Returns the value unchanged whatever the type, and null stays null.
            if (value == null)
            {
                return null;
            }

            return value;
        }
        #endregion

        #region MyServers

        /// <summary>
        /// Gets the asset status info from application.
        /// </summary>
        /// <param name="newsService">The news service.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        private static List<AssetStatusInfo> GetAssetStatusInfoFromApplication(IPulseRemotingService newsService, int id)
        {
            // Calls ApplicationExecute directly rather than through ExecuteApplicationCommand, so
            // no timeout applies. Its caller is the background refresh loop. Each Assets row is
            // joined with its Alerts rows on SQLServerID. Status and GroupingStatus come from the
            // first joined alert's Severity, or null with no alerts, which means Normal;
            // maintenance mode overrides both. Alerts holds every alert Subject. AssetId comes
            // from GetDirectoryObjectId by instance name, and .Value throws when no directory
            // object has that name.
            List<AssetStatusInfo> assetStatusInfo;

            // Execute the application command
            using (DataSet result = (DataSet)newsService.ApplicationExecute(id, GETSERVERSTATUSCOMMAND))
            {
                // Retrieve the important details we need from the result set
                // presently the result set from the remote app is by asset, then if applicable by alerts for that asset
                assetStatusInfo = result.Tables["Assets"].AsEnumerable().GroupJoin(result.Tables["Alerts"].AsEnumerable(),
                                                      s => s.Field<int>("SQLServerID"),
                                                      a => a.Field<int>("SQLServerID"),
                                                      (s, a) => new AssetStatusInfo
                                  {
                                      LastUpdate = s.Field<DateTime?>("LastScheduledCollectionTime"),
                                      Name = s.Field<string>("InstanceName"),
                                      Status = TranslateToAssetStatus(a.Select(x => x.Field<int?>("Severity")).FirstOrDefault(), s.Field<bool>("MaintenanceModeEnabled")),
                                      Alerts = a.Select(x => x.Field<string>("Subject")).ToArray(),
                                      GroupingStatus = TranslateToAssetStatus(a.Select(x => x.Field<int?>("Severity")).FirstOrDefault(), s.Field<bool>("MaintenanceModeEnabled")),
                                      ApplicationId = id,
                                      ApplicationAssetId = s.Field<int>("SQLServerID"),
                                      AssetId = GetDirectoryObjectId(s.Field<string>("InstanceName")).Value
                                  }).ToList();
                // Aliases are set after the list is built, from the name cache that
                // GetDirectoryObjectId has just filled.
                assetStatusInfo.ForEach(a => a.Alias = GetObjectName(a.AssetId).Alias);
            }
            return assetStatusInfo;
        }

        /// <summary>
        /// Executes the application command.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="applicationId">The application id.</param>
        /// <param name="function">The function.</param>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        /// <exception cref="Melretro.SQLdm.Mobile.Helpers.UIProcessException">SQL Server did not respond to a refresh in a timely manner and may possibly be offline.</exception>
        private static T ExecuteApplicationCommand<T>(int applicationId, string function, params Object[] args)
        {
            // Runs the remote call on a task and waits at most AssetOverviewTimeoutSeconds, capped
            // at 55 seconds. Example: a setting of 90 waits 55 seconds and a setting of 20 waits
            // 20.
            T value = default(T);
            IPulseRemotingService newsService = GetServiceReference<IPulseRemotingService>();
            using (CancellationTokenSource source = new CancellationTokenSource())
            {
                CancellationToken ctoken = source.Token;
                // The token only stops the task from starting if cancellation came first, and the
                // remote call itself is not interrupted. An exception thrown after cancellation is
                // swallowed, so the abandoned task ends quietly.
                Task task = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        value = (T)newsService.ApplicationExecute(applicationId, function, args);
                    }
                    catch (Exception)
                    {
                        if (ctoken.IsCancellationRequested)
                            return;
                        throw;
                    }
                }, ctoken);

                try
                {
                    // Timeout if the application server doesn't respond within <see cref="AssetOverviewTimeoutSeconds" />. 
                    //  Maximum time out per Web Server Time Out Limitation of 70 seconds
                    if (!task.Wait(Math.Min(Settings.Default.AssetOverviewTimeoutSeconds, 55) * 1000))
                    {
                        // On timeout the token is cancelled and a timeout UIProcessException is
                        // thrown. A result the task writes later is never returned.
                        source.Cancel();
                        throw new UIProcessException(UIProcessExceptionType.TimeOutExecutingApplicationCommand, "SQL Server did not respond to a refresh in a timely manner and may possibly be offline.");
                    }
                }
                catch (UIProcessException)
                {
                    throw;
                }
                catch (AggregateException ae)
                {
                    // Wait throws AggregateException when the remote call failed. It is logged and
                    // replaced by the same timeout exception, so callers see one type and message
                    // for both failures and slow servers.
                    ErrorSignal.Get(HttpContext.Current.ApplicationInstance).Raise(ae);
                    throw new UIProcessException(UIProcessExceptionType.TimeOutExecutingApplicationCommand, "SQL Server did not respond to a refresh in a timely manner and may possibly be offline.");
                }
                return value;
            }
        }

        /// <summary>
        /// Gets the application assets.
        /// </summary>
        /// <returns></returns>
        private static List<UserPermission> GetUserPermission()
        {
            // Permissions are cached per user for UserPermissionCacheSeconds. Entries with Rights
            // Disabled are dropped, so every later check sees only usable assets. The service's
            // PulseId becomes AssetId.
            int userId = SessionHandler.CurrentUserId;

            string key = ASSETSFORUSERKEY + "|" + userId;
            List<UserPermission> userPermissions = (List<UserPermission>)HttpContext.Current.Cache.Get(key);

            if (userPermissions == null)
            {
                bool lockTaken = false;
                Object syncObj = null;
                try
                {
                    // The lock name has "null" in the application slot and the user id in the
                    // asset slot, which gives one lock per user.
                    syncObj = GetSyncObject(CacheItem.AssetsForUser, null, userId);
                    Monitor.Enter(syncObj, ref lockTaken);
                    userPermissions = (List<UserPermission>)HttpContext.Current.Cache.Get(key);

                    if (userPermissions == null)
                    {
                        IPulseRemotingService service = GetServiceReference<IPulseRemotingService>();
                        userPermissions = service.GetApplicationAssets(SessionHandler.CurrentUserId, null)
                                                                    // filter out those assets that are not accessable by the user
                                                                    .Where(a => a.Rights != Newsfeed.Shared.DataModel.Permission.Disabled).Select(a => new UserPermission
                                                                    {
                                                                        AppId = a.AppId,
                                                                        AssetId = a.PulseId,
                                                                        AppAssetId = a.AppAssetId,
                                                                        Rights = a.Rights
                                                                    }).ToList();
                        HttpContext.Current.Cache.Insert(key, userPermissions, null, DateTime.Now.AddSeconds(Settings.Default.UserPermissionCacheSeconds), Cache.NoSlidingExpiration);
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncObj);
                }
            }

            return userPermissions;
        }
        
        /// <summary>
        /// Generates a common lock object of passed various cache item and group classifications
        /// and generates needed sync object then returns it for use in locking. Failure to use these
        /// will produce mis-locking.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="applicationId"></param>
        /// <param name="assetId"></param>
        /// <returns></returns>
        private static Object GetSyncObject(CacheItem item, int? applicationId = null, int? assetId = null)
        {
            // Builds a name such as "AssetMetric|3|12", or "QueryTemplates|null|null" when both
            // ids are null.
            String syncname = item.ToString() + "|" + (applicationId != null ? applicationId.Value.ToString() : "null") + "|" + (assetId != null ? assetId.Value.ToString() : "null");
            if (!syncObjects.ContainsKey(syncname))
            {
                Object syncObject = new Object();
                // Two threads can both get here and create an object, but TryAdd keeps only the
                // first one added. Both then read the stored object through the indexer, so
                // everyone locks the same object.
                syncObjects.TryAdd(syncname, syncObject);
            }    
            return syncObjects[syncname];
        }

        /// <summary>
        /// Caches the name of the directory object.
        /// </summary>
        /// <param name="directoryObject">The directory object.</param>
        private static void CacheDirectoryObjectName(IDirectoryObject directoryObject)
        {
            // Replaces any older names for the id with the ones Utility.ResolveObjectName derives
            // from the object.
            Names names = Utility.ResolveObjectName(directoryObject);
            objectNames.AddOrUpdate(directoryObject.Id, names, (k, v) => v = names);
        }
        #endregion

        #endregion
    }
}

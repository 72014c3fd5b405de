// Stand-in for the Newsfeed platform service's client side (IPulseRemotingService), which SQLdm Mobile
// reaches over remoting through Broker. It answers from NewsfeedState (users with the passwords they
// signed up with, the directory, favourites, followings, stories, comments, likes, bookmarks and
// notifications, all kept as they are given) and, for ApplicationExecute, from the sample monitoring
// servers (ApplicationCommands). Passwords arrive encrypted with the public key this service hands out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Melretro.Newsfeed.Core.Interface;
using Melretro.Newsfeed.Shared.Database;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.Newsfeed.Shared.Interface;
using Melretro.Newsfeed.Shared.Security;

namespace PulsePlatformService
{
    public class RemotingService : MarshalByRefObject, IPulseRemotingService
    {
        /// <summary>Database error number of a row that refers to one that no longer exists.</summary>
        const int InvalidForeignKey = 547;
        /// <summary>Picture of users without one of their own (the clients' built-in default picture).</summary>
        const int DefaultUserImageId = -18;

        public override object InitializeLifetimeService() => null;

        #region Users and log on

        public string GetServicePublicKey()
        {
            return NewsfeedState.Use(s =>
            {
                using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(s.KeyPair);
                    return rsa.ToXmlString(false);
                }
            }, false);
        }

        public T GetUser<T>(string name) where T : User, new()
        {
            return NewsfeedState.Use(s =>
            {
                var user = FindUser(s, name);
                return user == null ? null : (T)FillUser(new T(), user);
            }, false);
        }

        public IPrincipal AuthenticateUser(string name, byte[] encryptedPassword)
        {
            return NewsfeedState.Use(s =>
            {
                var user = FindUser(s, name);
                string password = Decrypt(s, encryptedPassword);
                if (user == null || !user.CheckPassword(password))
                    throw new AuthenticationException("The user name or password is incorrect.");
                if (user.Disabled)
                    throw new AuthenticationException("The user's account is disabled.");
                return (IPrincipal)new PulsePrincipal(user.Name, user.Id);
            }, false);
        }

        public User SignUpUser(User user, string accountName, byte[] encryptedPassword)
        {
            if (user == null || String.IsNullOrWhiteSpace(user.Name))
                throw new ArgumentException("A user needs an e-mail address.");
            if (String.IsNullOrWhiteSpace(user.ShortName))
                throw new ArgumentException("A user needs a profile name.");
            return NewsfeedState.Use(s =>
            {
                if (FindUser(s, user.Name) != null)
                    throw new ArgumentException("The e-mail address " + user.Name + " is already in use.");
                if (FindByShortName(s, user.ShortName) != null)
                    throw new ArgumentException("The profile name " + user.ShortName + " is already in use.");
                var record = new UserRecord
                {
                    Id = s.NewId(), Name = user.Name.Trim(), ShortName = user.ShortName.Trim(),
                    FirstName = user.FirstName, LastName = user.LastName, Title = user.Title,
                    MobilePhone = user.MobilePhone, WorkPhone = user.WorkPhone,
                    Account = accountName
                };
                record.SetPassword(Decrypt(s, encryptedPassword));
                s.Users.Add(record);
                foreach (var other in s.Users.Where(u => u.Id != record.Id && !u.Disabled))
                    Notify(s, other.Id, NotificationActivity.UserCreate, Mention(s, record.Id) + " joined the Newsfeed.");
                return FillUser(new User(), record);
            }, true);
        }

        public T GetPulseAdminInfo<T>() where T : AdminInfo, new()
        {
            // The administrator the configuration service (Platform Manager) reads and saves.
            AdminInfo info = new ConfigurationService().GetPulseAdminInfo();
            return info == null ? null : new T { Name = info.Name, Email = info.Email, Phone = info.Phone };
        }

        static UserRecord FindUser(NewsfeedState s, string name) =>
            name == null ? null : s.Users.FirstOrDefault(u => String.Equals(u.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));

        static string Decrypt(NewsfeedState s, byte[] encryptedPassword)
        {
            try
            {
                return ClientEncryption.DecryptString(s.KeyPair, encryptedPassword);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                throw new AuthenticationException("The password was not encrypted with this service's public key.");
            }
        }

        static User FillUser(User target, UserRecord user)
        {
            target.Id = user.Id;
            target.Name = user.Name;
            target.ShortName = user.ShortName;
            target.Alias = user.Alias;
            target.ImageId = DefaultUserImageId;
            target.FirstName = user.FirstName;
            target.LastName = user.LastName;
            target.Title = user.Title;
            target.MobilePhone = user.MobilePhone;
            target.WorkPhone = user.WorkPhone;
            target.IsDisabled = user.Disabled;
            return target;
        }

        #endregion

        #region Directory

        public IDirectoryObject GetDirectoryObject(int id, bool onlyEnabled) =>
            NewsfeedState.Use(s => (IDirectoryObject)Make(s, new DefaultDirectoryObjectFactory(), id, !onlyEnabled), false);

        public IDirectoryObject GetDirectoryObject(bool onlyEnabled, string shortName)
        {
            return NewsfeedState.Use(s =>
            {
                int? id = FindByShortName(s, shortName);
                return id == null ? null : (IDirectoryObject)Make(s, new DefaultDirectoryObjectFactory(), id.Value, !onlyEnabled);
            }, false);
        }

        public IDirectoryObject[] GetDirectoryObject(int[] ids, bool onlyEnabled) =>
            NewsfeedState.Use(s => (ids ?? new int[0]).Select(id => (IDirectoryObject)Make(s, new DefaultDirectoryObjectFactoryEx(), id, !onlyEnabled))
                .Where(o => o != null).ToArray(), false);

        public IDirectoryObjectEx GetDirectoryObjectEx(int id, bool onlyEnabled) =>
            NewsfeedState.Use(s => (IDirectoryObjectEx)Make(s, new DefaultDirectoryObjectFactoryEx(), id, !onlyEnabled), false);

        public IDirectoryObjectEx GetDirectoryObjectEx(string name, bool onlyEnabled)
        {
            return NewsfeedState.Use(s =>
            {
                int? id = AllIds(s).Cast<int?>().FirstOrDefault(i => String.Equals(NameOf(s, i.Value), name, StringComparison.OrdinalIgnoreCase));
                return id == null ? null : (IDirectoryObjectEx)Make(s, new DefaultDirectoryObjectFactoryEx(), id.Value, !onlyEnabled);
            }, false);
        }

        public List<IDirectoryObject> GetDirectory<TFactory>(int? userId, DirectoryObjectType? objectType, string searchPattern, int? page, int? pageSize, out bool more)
            where TFactory : IDirectoryObjectFactory, new()
        {
            // A type outside the enumeration (the clients' -1) asks for every type.
            bool all = objectType == null || !Enum.IsDefined(typeof(DirectoryObjectType), objectType.Value);
            return ReadDirectory(new TFactory(), o => all || Matches(o, objectType.Value), searchPattern, page, pageSize, out more);
        }

        public List<IDirectoryObject> GetDirectory<TFactory>(int? userId, DirectoryType directoryType, string searchPattern, int? page, int? pageSize, out bool more)
            where TFactory : IDirectoryObjectFactory, new()
        {
            // Applications is the one section of the directory its clients read as a whole.
            return ReadDirectory(new TFactory(), o => Matches(o, DirectoryObjectType.Application), searchPattern, page, pageSize, out more);
        }

        static List<IDirectoryObject> ReadDirectory(IDirectoryObjectFactory factory, Func<DirectoryObject, bool> filter, string searchPattern, int? page, int? pageSize, out bool more)
        {
            Regex pattern = LikePattern(searchPattern);
            var all = NewsfeedState.Use(s => AllIds(s).Select(id => Make(s, factory, id, false))
                .Where(o => o != null && filter(o))
                .Where(o => pattern == null || pattern.IsMatch(o.Name ?? "") || pattern.IsMatch(o.Alias ?? "") || pattern.IsMatch(o.ShortName ?? ""))
                .OrderBy(o => o.Alias, StringComparer.OrdinalIgnoreCase)
                .Cast<IDirectoryObject>().ToList(), false);
            more = false;
            if (page == null || pageSize == null)
                return all;
            var result = all.Skip((Math.Max(page.Value, 1) - 1) * pageSize.Value).Take(pageSize.Value + 1).ToList();
            more = result.Count > pageSize.Value;
            return result.Take(pageSize.Value).ToList();
        }

        static bool Matches(DirectoryObject o, DirectoryObjectType type)
        {
            switch (type)
            {
                case DirectoryObjectType.User:
                    return o is User;
                case DirectoryObjectType.Application:
                    return o is Application;
                case DirectoryObjectType.Asset:
                    return o is Asset;
                case DirectoryObjectType.Instance:
                    return o is Asset && ((Asset)o).AssetType == AssetType.Instance;
                default:
                    return false;
            }
        }

        /// <summary>A SQL LIKE pattern (% any text, _ one character) as a case-insensitive regular expression.</summary>
        static Regex LikePattern(string like)
        {
            if (String.IsNullOrEmpty(like) || like.Trim('%').Length == 0)
                return null;
            string expression = "^" + Regex.Escape(like).Replace("%", ".*").Replace("_", ".") + "$";
            return new Regex(expression, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>A transparent 1x1 PNG: directory objects of this platform have no pictures of their own.</summary>
        const string BlankPicture = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=";

        public ImageData GetImage(int objectId, ref bool more) => GetImageId(0, ref more);

        public ImageData GetImageId(int imageId, ref bool more)
        {
            more = false;
            return new ImageData { ImageId = imageId, ImageType = ImageType.Png, Data = Convert.FromBase64String(BlankPicture) };
        }

        public List<ApplicationAsset> GetApplicationAssets(int userId, int? applicationId)
        {
            return NewsfeedState.Use(s =>
            {
                var user = s.Users.FirstOrDefault(u => u.Id == userId);
                var result = new List<ApplicationAsset>();
                if (user == null)
                    return result;
                foreach (var asset in s.LiveAssets.Where(a => applicationId == null || a.ApplicationId == applicationId))
                {
                    var server = s.SampleServer(asset);
                    string rights;
                    Permission permission = Permission.None;
                    if (server.Rights != null && server.Rights.TryGetValue(user.Name, out rights))
                        permission = (Permission)Enum.Parse(typeof(Permission), rights, true);
                    result.Add(new ApplicationAsset { AppId = asset.ApplicationId, PulseId = asset.Id, AppAssetId = server.Id, Rights = permission });
                }
                return result;
            }, false);
        }

        static IEnumerable<int> AllIds(NewsfeedState s) =>
            s.Users.Select(u => u.Id).Concat(s.LiveApplications.Select(a => a.Id)).Concat(s.LiveAssets.Select(a => a.Id));

        static int? FindByShortName(NewsfeedState s, string shortName)
        {
            if (String.IsNullOrWhiteSpace(shortName))
                return null;
            return AllIds(s).Cast<int?>().FirstOrDefault(id => String.Equals(ShortNameOf(s, id.Value), shortName.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        static string NameOf(NewsfeedState s, int id)
        {
            var user = s.Users.FirstOrDefault(u => u.Id == id);
            if (user != null)
                return user.Name;
            var application = s.Applications.FirstOrDefault(a => a.Id == id);
            if (application != null)
                return application.Name;
            return s.Assets.FirstOrDefault(a => a.Id == id)?.Name;
        }

        static string ShortNameOf(NewsfeedState s, int id) => s.Users.FirstOrDefault(u => u.Id == id)?.ShortName ?? NameOf(s, id);

        static string AliasOf(NewsfeedState s, int id)
        {
            var user = s.Users.FirstOrDefault(u => u.Id == id);
            if (user != null)
                return user.Alias;
            var asset = s.Assets.FirstOrDefault(a => a.Id == id);
            if (asset != null)
                return s.SampleServer(asset)?.Alias ?? asset.Name;
            return NameOf(s, id);
        }

        static DirectoryObjectType? KindOf(NewsfeedState s, int id)
        {
            if (s.Users.Any(u => u.Id == id))
                return DirectoryObjectType.User;
            if (s.Applications.Any(a => a.Id == id))
                return DirectoryObjectType.Application;
            if (s.Assets.Any(a => a.Id == id))
                return DirectoryObjectType.Asset;
            return null;
        }

        /// <summary>The directory object with the id, made by the factory, or null.</summary>
        static DirectoryObject Make(NewsfeedState s, IDirectoryObjectFactory factory, int id, bool includeDisabled)
        {
            var kind = KindOf(s, id);
            if (kind == null)
                return null;
            var user = s.Users.FirstOrDefault(u => u.Id == id);
            if (user != null && user.Disabled && !includeDisabled)
                return null;

            DirectoryObject result = factory.Create(kind.Value);
            result.Id = id;
            result.Name = NameOf(s, id);
            result.ShortName = ShortNameOf(s, id);
            result.Alias = AliasOf(s, id);
            int? ownerId = null;
            if (user != null)
                FillUser((User)result, user);
            var application = result as Application;
            if (application != null)
            {
                var sample = s.SampleApplication(id);
                application.ApplicationType = sample?.Type;
                application.EndPoint = String.IsNullOrEmpty(sample?.Endpoint) ? null : new Uri(sample.Endpoint);
            }
            var asset = result as Asset;
            if (asset != null)
            {
                var record = s.Assets.First(a => a.Id == id);
                asset.AssetType = AssetType.Instance;
                ownerId = record.ApplicationId;
                var assetEx = asset as AssetEx;
                if (assetEx != null)
                    assetEx.Applications = new[] { record.ApplicationId };
            }
            var extended = result as IDirectoryObjectEx;
            if (extended != null)
            {
                extended.Favorites = s.Favorites.Where(f => f.UserId == id).Select(f => f.ObjectId).ToArray();
                extended.Following = s.Followings.Where(f => f.UserId == id).Select(f => f.ObjectId).ToArray();
                extended.Followers = s.Followings.Where(f => f.ObjectId == id).Select(f => f.UserId).ToArray();
                extended.Favorited = s.Favorites.Where(f => f.ObjectId == id).Select(f => f.UserId).ToArray();
                extended.OwnerId = ownerId;
            }
            return result;
        }

        #endregion

        #region Favourites and following

        public List<T> GetFavorites<T>(int userId) where T : Favorite, new() =>
            NewsfeedState.Use(s => s.Favorites.Where(f => f.UserId == userId && KindOf(s, f.ObjectId) != null).Select(f => MakeFavorite<T>(s, f.ObjectId)).ToList(), false);

        public T AddFavorite<T>(int userId, int objectId) where T : Favorite, new()
        {
            return NewsfeedState.Use(s =>
            {
                CheckObject(s, objectId);
                if (!s.Favorites.Any(f => f.UserId == userId && f.ObjectId == objectId))
                    s.Favorites.Add(new LinkRecord { UserId = userId, ObjectId = objectId });
                return MakeFavorite<T>(s, objectId);
            }, true);
        }

        public void DeleteFavorite(int userId, int objectId) =>
            NewsfeedState.Update(s => s.Favorites.RemoveAll(f => f.UserId == userId && f.ObjectId == objectId));

        public List<T> GetFollowings<T>(int userId) where T : Following, new() =>
            NewsfeedState.Use(s => s.Followings.Where(f => f.UserId == userId && KindOf(s, f.ObjectId) != null).Select(f => MakeFavorite<T>(s, f.ObjectId)).ToList(), false);

        public List<T> AddFollowing<T>(int userId, int objectId, bool demo) where T : Follower, new() =>
            AddFollowing<T>(userId, new[] { objectId }, demo);

        public List<T> AddFollowing<T>(int userId, IEnumerable<int> objectIds, bool demo) where T : Follower, new()
        {
            var ids = (objectIds ?? new int[0]).ToList();
            return NewsfeedState.Use(s =>
            {
                var followers = new List<int>();
                foreach (int objectId in ids)
                {
                    CheckObject(s, objectId);
                    followers = s.Followings.Where(f => f.ObjectId == objectId).Select(f => f.UserId).ToList();
                    if (followers.Contains(userId))
                        continue;
                    followers.Add(userId);
                    if (demo)
                        continue;
                    s.Followings.Add(new LinkRecord { UserId = userId, ObjectId = objectId });
                    if (KindOf(s, objectId) == DirectoryObjectType.User)
                        Notify(s, objectId, NotificationActivity.UserFollow, Mention(s, userId) + " is following you.");
                }
                return followers.Select(f => new T { UserId = f }).ToList();
            }, !demo);
        }

        public List<T> DeleteFollowing<T>(int userId, int objectId, bool demo) where T : Follower, new()
        {
            return NewsfeedState.Use(s =>
            {
                if (!demo)
                    s.Followings.RemoveAll(f => f.UserId == userId && f.ObjectId == objectId);
                return s.Followings.Where(f => f.ObjectId == objectId && (!demo || f.UserId != userId)).Select(f => new T { UserId = f.UserId }).ToList();
            }, !demo);
        }

        static T MakeFavorite<T>(NewsfeedState s, int objectId) where T : Favorite, new()
        {
            return new T
            {
                ObjectId = objectId,
                ObjectType = KindOf(s, objectId).ToString(),
                ObjectAlias = AliasOf(s, objectId),
                ObjectImageId = KindOf(s, objectId) == DirectoryObjectType.User ? DefaultUserImageId : 0
            };
        }

        static void CheckObject(NewsfeedState s, int objectId)
        {
            if (KindOf(s, objectId) == null)
                throw new DatabaseException(InvalidForeignKey, "No directory object has the id " + objectId + ".");
        }

        #endregion

        #region Stories

        public List<Story> GetMostRecentNews(int userId, int pageSize, int cursorSize, int commentCount, MostRecentFilter filter, ref int[] cursor, ref DateTime asOfDate)
        {
            return FirstPage(userId, s =>
            {
                var followed = new HashSet<int>(s.Followings.Where(f => f.UserId == userId).Select(f => f.ObjectId));
                followed.Add(userId);
                return s.Stories.Where(st => followed.Contains(st.FromId) || followed.Contains(st.ToId) || s.StoryFollows.Any(f => f.UserId == userId && f.ObjectId == st.PostId))
                    .Where(st => filter == MostRecentFilter.All
                                 || filter == MostRecentFilter.Application && st.ApplicationId != 0
                                 || filter == MostRecentFilter.Users && KindOf(s, st.FromId) == DirectoryObjectType.User
                                 || filter == MostRecentFilter.Database && KindOf(s, st.ToId) == DirectoryObjectType.Asset);
            }, pageSize, cursorSize, commentCount, out cursor, out asOfDate);
        }

        public List<Story> GetBookmarkedStories(int userId, int pageSize, int cursorSize, int commentCount, StoryOrder order, ref int[] cursor, ref DateTime asOfDate)
        {
            return FirstPage(userId, s => s.Stories.Where(st => s.Bookmarks.Any(b => b.UserId == userId && b.ObjectId == st.PostId) && InOrder(s, st, order)),
                pageSize, cursorSize, commentCount, out cursor, out asOfDate);
        }

        public List<Story> GetWall(int userId, int objectId, int pageSize, int cursorSize, int commentCount, StoryOrder order, WallFilter filter, ref int[] cursor, ref DateTime asOfDate)
        {
            return FirstPage(userId, s => s.Stories.Where(st => st.FromId == objectId || filter == WallFilter.Everyone && st.ToId == objectId)
                    .Where(st => InOrder(s, st, order)),
                pageSize, cursorSize, commentCount, out cursor, out asOfDate);
        }

        /// <summary>
        /// The first page of a list of stories: cursor gets the ids of up to cursorSize of them, newest
        /// first, and asOfDate the time of that snapshot.
        /// </summary>
        List<Story> FirstPage(int userId, Func<NewsfeedState, IEnumerable<StoryRecord>> stories, int pageSize, int cursorSize, int commentCount, out int[] cursor, out DateTime asOfDate)
        {
            asOfDate = DateTime.UtcNow;
            cursor = NewsfeedState.Use(s => stories(s).OrderByDescending(st => st.UTCPublished).ThenByDescending(st => st.PostId)
                .Select(st => st.PostId).Take(cursorSize).ToArray(), false);
            return GetStorySummaries(userId, cursor.Take(pageSize).ToArray(), commentCount, new int[0], asOfDate);
        }

        public List<Story> GetTopNews(int userId, int pageSize, int cursorSize, int commentCount, ref int[] cursor)
        {
            var ids = NewsfeedState.Use(s =>
            {
                var followed = new HashSet<int>(s.Followings.Where(f => f.UserId == userId).Select(f => f.ObjectId));
                followed.Add(userId);
                return s.Stories.Where(st => followed.Contains(st.FromId) || followed.Contains(st.ToId))
                    .OrderByDescending(st => s.Entries.Count(e => e.PostId == st.PostId) + st.Likes.Count)
                    .ThenByDescending(st => st.UTCPublished)
                    .Select(st => st.PostId).Take(cursorSize).ToArray();
            }, false);
            cursor = ids;
            return GetStorySummaries(userId, ids.Take(pageSize).ToArray(), commentCount, new int[0], DateTime.UtcNow);
        }

        static bool InOrder(NewsfeedState s, StoryRecord st, StoryOrder order)
        {
            switch (order)
            {
                case StoryOrder.ByApplication:
                    return st.ApplicationId != 0;
                case StoryOrder.ByPeople:
                    return KindOf(s, st.FromId) == DirectoryObjectType.User;
                case StoryOrder.ByDatabase:
                    return KindOf(s, st.ToId) == DirectoryObjectType.Asset;
                default:
                    return true;
            }
        }

        public List<Story> GetStorySummaries(int objectId, int[] postIds, int commentCount, int[] excludedCommentIds, DateTime asOfDate)
        {
            var excluded = new HashSet<int>(excludedCommentIds ?? new int[0]);
            return NewsfeedState.Use(s => (postIds ?? new int[0])
                .Select(id => s.Stories.FirstOrDefault(st => st.PostId == id))
                .Where(st => st != null && st.UTCPublished <= asOfDate)
                .Select(st =>
                {
                    var story = MakeStory(s, st, objectId);
                    var comments = s.Entries.Where(e => e.PostId == st.PostId && e.Activity == (int)ActivityType.Post && !excluded.Contains(e.CommentId) && e.UTCPublished <= asOfDate)
                        .OrderBy(e => e.CommentId).ToList();
                    story.Comments = comments.Skip(Math.Max(0, comments.Count - commentCount)).Select(e => MakeEntry(s, e)).ToList();
                    return story;
                }).ToList(), false);
        }

        public Story GetStory(int userId, int postId, int pageSize, ActivityFilter filter, out bool more)
        {
            bool hasMore = false;
            var story = NewsfeedState.Use(s =>
            {
                var st = s.Stories.FirstOrDefault(x => x.PostId == postId);
                if (st == null)
                    return null;
                var result = MakeStory(s, st, userId);
                var entries = s.Entries.Where(e => e.PostId == postId && InFilter(e, filter)).OrderBy(e => e.CommentId).ToList();
                result.Comments = entries.Take(pageSize).Select(e => MakeEntry(s, e)).ToList();
                hasMore = entries.Count > pageSize;
                return result;
            }, false);
            more = hasMore;
            return story;
        }

        public List<StoryComment> GetStoryComments(int lastCommentId, int pageSize, ActivityFilter filter, ref bool more)
        {
            bool hasMore = false;
            var comments = NewsfeedState.Use(s =>
            {
                var last = s.Entries.FirstOrDefault(e => e.CommentId == lastCommentId);
                int postId = last != null ? last.PostId : lastCommentId;
                var entries = s.Entries.Where(e => e.PostId == postId && e.CommentId > lastCommentId && InFilter(e, filter)).OrderBy(e => e.CommentId).ToList();
                hasMore = entries.Count > pageSize;
                return entries.Take(pageSize).Select(e => MakeEntry(s, e)).ToList();
            }, false);
            more = hasMore;
            return comments;
        }

        static bool InFilter(EntryRecord e, ActivityFilter filter)
        {
            bool comment = e.Activity == (int)ActivityType.Post || e.Activity == (int)ActivityType.SharedLink;
            return filter == ActivityFilter.Both || (filter == ActivityFilter.Popsicles) == comment;
        }

        public Story AddPost(Post post, bool demo)
        {
            return NewsfeedState.Use(s =>
            {
                CheckObject(s, post.FromUserId);
                CheckObject(s, post.ToUserId);
                var record = new StoryRecord
                {
                    PostId = demo ? 0 : s.NewId(), FromId = post.FromUserId, ToId = post.ToUserId,
                    ApplicationId = KindOf(s, post.FromUserId) == DirectoryObjectType.Application ? post.FromUserId : 0,
                    Text = post.Text, Vars = post.Vars, Importance = (int)post.Importance, Activity = (int)ActivityType.Post,
                    UTCPublished = post.UTCPublished == default(DateTime) ? DateTime.UtcNow : post.UTCPublished
                };
                if (!demo)
                {
                    s.Stories.Add(record);
                    if (post.ToUserId != post.FromUserId && KindOf(s, post.ToUserId) == DirectoryObjectType.User)
                        Notify(s, post.ToUserId, NotificationActivity.UserPostCommentCreate,
                            Mention(s, post.FromUserId) + " posted on your wall: " + PostLink(record.PostId, record.Text) + ".", post.FromUserId);
                }
                var story = MakeStory(s, record, post.FromUserId);
                story.Comments = new List<StoryComment>();
                return story;
            }, !demo);
        }

        public StoryComment AddComment(Comment comment, bool demo)
        {
            return NewsfeedState.Use(s =>
            {
                var story = s.Stories.FirstOrDefault(st => st.PostId == comment.PostId);
                if (story == null)
                    throw new DatabaseException(InvalidForeignKey, "The story " + comment.PostId + " no longer exists.");
                CheckObject(s, comment.FromUserId);
                var entry = new EntryRecord
                {
                    CommentId = demo ? 0 : s.NewId(), PostId = comment.PostId, FromId = comment.FromUserId,
                    Text = comment.Text, Importance = (int)comment.Importance, Activity = (int)ActivityType.Post,
                    UTCPublished = comment.UTCPublished == default(DateTime) ? DateTime.UtcNow : comment.UTCPublished
                };
                if (!demo)
                {
                    s.Entries.Add(entry);
                    var told = new HashSet<int>(s.StoryFollows.Where(f => f.ObjectId == story.PostId).Select(f => f.UserId));
                    told.Add(story.FromId);
                    told.Remove(comment.FromUserId);
                    foreach (int userId in told.Where(u => KindOf(s, u) == DirectoryObjectType.User))
                        Notify(s, userId, NotificationActivity.UserPostCommentCreate,
                            Mention(s, comment.FromUserId) + " commented on " + PostLink(story.PostId, story.Text) + ".", comment.FromUserId);
                }
                return MakeEntry(s, entry);
            }, !demo);
        }

        public void DeleteComment(int commentId)
        {
            NewsfeedState.Update(s =>
            {
                if (s.Stories.RemoveAll(st => st.PostId == commentId) > 0)
                {
                    s.Entries.RemoveAll(e => e.PostId == commentId);
                    s.Bookmarks.RemoveAll(b => b.ObjectId == commentId);
                    s.StoryFollows.RemoveAll(f => f.ObjectId == commentId);
                }
                else
                    s.Entries.RemoveAll(e => e.CommentId == commentId);
            });
        }

        public int[] LikeComment(int userId, int commentId, bool demo) => SetLike(userId, commentId, true, demo);

        public int[] ResetLikeComment(int userId, int commentId) => SetLike(userId, commentId, false, false);

        /// <summary>
        /// Likes (or stops liking) a story's opening post or one of its entries; a like of the opening
        /// post is also recorded in the story as an activity message.
        /// </summary>
        static int[] SetLike(int userId, int commentId, bool like, bool demo)
        {
            return NewsfeedState.Use(s =>
            {
                var story = s.Stories.FirstOrDefault(st => st.PostId == commentId);
                var entry = s.Entries.FirstOrDefault(e => e.CommentId == commentId);
                if (story == null && entry == null)
                    throw new DatabaseException(InvalidForeignKey, "The story entry " + commentId + " no longer exists.");
                var likes = story != null ? story.Likes : entry.Likes;
                var result = new List<int>(likes.Where(l => l != userId));
                if (like)
                    result.Add(userId);
                if (demo || likes.Contains(userId) == like)
                    return result.ToArray();

                likes.Clear();
                likes.AddRange(result);
                if (story != null)
                    s.Entries.Add(new EntryRecord
                    {
                        CommentId = s.NewId(), PostId = story.PostId, FromId = userId, Text = like ? "Likes this." : "Unlikes this.",
                        Activity = (int)(like ? ActivityType.StoryLike : ActivityType.StoryUnlike), UTCPublished = DateTime.UtcNow
                    });
                int ownerId = story != null ? story.FromId : entry.FromId;
                if (like && ownerId != userId && KindOf(s, ownerId) == DirectoryObjectType.User)
                    Notify(s, ownerId, NotificationActivity.UserLike,
                        Mention(s, userId) + " likes " + PostLink(story != null ? story.PostId : entry.PostId, story != null ? story.Text : entry.Text) + ".", userId);
                return result.ToArray();
            }, true);
        }

        public int[] FollowStory(int userId, int storyId, bool demo) => SetStoryFollow(userId, storyId, true, demo);

        public int[] UnfollowStory(int userId, int storyId, bool demo) => SetStoryFollow(userId, storyId, false, demo);

        static int[] SetStoryFollow(int userId, int storyId, bool follow, bool demo)
        {
            return NewsfeedState.Use(s =>
            {
                if (!s.Stories.Any(st => st.PostId == storyId))
                    throw new DatabaseException(InvalidForeignKey, "The story " + storyId + " no longer exists.");
                var followers = s.StoryFollows.Where(f => f.ObjectId == storyId && f.UserId != userId).Select(f => f.UserId).ToList();
                if (follow)
                    followers.Add(userId);
                if (!demo)
                {
                    s.StoryFollows.RemoveAll(f => f.ObjectId == storyId && f.UserId == userId);
                    if (follow)
                        s.StoryFollows.Add(new LinkRecord { UserId = userId, ObjectId = storyId });
                }
                return followers.ToArray();
            }, !demo);
        }

        public void AddBookmark(int userId, int storyId)
        {
            NewsfeedState.Update(s =>
            {
                if (!s.Stories.Any(st => st.PostId == storyId))
                    throw new DatabaseException(InvalidForeignKey, "The story " + storyId + " no longer exists.");
                if (!s.Bookmarks.Any(b => b.UserId == userId && b.ObjectId == storyId))
                    s.Bookmarks.Add(new LinkRecord { UserId = userId, ObjectId = storyId });
            });
        }

        public void DeleteBookmark(int userId, int storyId) =>
            NewsfeedState.Update(s => s.Bookmarks.RemoveAll(b => b.UserId == userId && b.ObjectId == storyId));

        public List<NotificationSummaryGroup> GetNotifications(int userId, TimeSpan clientUtcOffsetTimeSpan)
        {
            DateTime today = (DateTime.UtcNow + clientUtcOffsetTimeSpan).Date;
            return NewsfeedState.Use(s => s.Notifications.Where(n => n.UserId == userId)
                .OrderByDescending(n => n.UTCTime)
                .GroupBy(n => (n.UTCTime + clientUtcOffsetTimeSpan).Date)
                .Select(g => new NotificationSummaryGroup
                {
                    GroupName = g.Key == today ? "Today" : g.Key == today.AddDays(-1) ? "Yesterday" : g.Key.ToString("dddd, MMMM d, yyyy"),
                    SummaryList = g.Select(n => new NotificationSummary
                    {
                        NotificationActivity = (NotificationActivity)n.Activity,
                        Text = n.Text,
                        UTCLastUpdate = n.UTCTime,
                        ObjectList = n.ObjectList.ToList()
                    }).ToList()
                }).ToList(), false);
        }

        static Story MakeStory(NewsfeedState s, StoryRecord st, int readerId)
        {
            return new Story
            {
                PostId = st.PostId,
                CommentId = st.PostId,
                FromUserId = st.FromId,
                FromUserName = AliasOf(s, st.FromId),
                FromObjectType = KindOf(s, st.FromId) ?? DirectoryObjectType.User,
                FromImageId = KindOf(s, st.FromId) == DirectoryObjectType.User ? DefaultUserImageId : 0,
                ToUserId = st.ToId,
                ToUserName = AliasOf(s, st.ToId),
                ApplicationId = st.ApplicationId,
                Text = st.Text,
                Vars = st.Vars,
                UTCPublished = st.UTCPublished,
                Activity = (ActivityType)st.Activity,
                Importance = (Importance)st.Importance,
                Likes = st.Likes.ToList(),
                NumberComments = s.Entries.Count(e => e.PostId == st.PostId && (e.Activity == (int)ActivityType.Post || e.Activity == (int)ActivityType.SharedLink)),
                NumberUpdates = s.Entries.Count(e => e.PostId == st.PostId && e.Activity != (int)ActivityType.Post && e.Activity != (int)ActivityType.SharedLink),
                Follows = s.StoryFollows.Where(f => f.ObjectId == st.PostId).Select(f => f.UserId).ToArray(),
                IsBookmarked = s.Bookmarks.Any(b => b.UserId == readerId && b.ObjectId == st.PostId)
            };
        }

        static StoryComment MakeEntry(NewsfeedState s, EntryRecord e)
        {
            return new StoryComment
            {
                PostId = e.PostId,
                CommentId = e.CommentId,
                FromUserId = e.FromId,
                FromUserName = AliasOf(s, e.FromId),
                FromObjectType = KindOf(s, e.FromId) ?? DirectoryObjectType.User,
                FromImageId = KindOf(s, e.FromId) == DirectoryObjectType.User ? DefaultUserImageId : 0,
                Text = e.Text,
                UTCPublished = e.UTCPublished,
                Activity = (ActivityType)e.Activity,
                Importance = (Importance)e.Importance,
                Likes = e.Likes.ToList()
            };
        }

        /// <summary>A placeholder naming an object: @[id:alias].</summary>
        static string Mention(NewsfeedState s, int id) => "@[" + id + ":" + AliasOf(s, id) + "]";

        /// <summary>A placeholder linking a story: @[Post(id):first words].</summary>
        static string PostLink(int postId, string text)
        {
            // Placeholders in the text become the names they show.
            string words = Regex.Replace(text ?? "", @"@\[[^\]:]*:(?<name>[^\]]*)\]", "${name}").Replace("]", ")").Replace("\n", " ");
            if (words.Length > 40)
                words = words.Substring(0, 40) + "...";
            return "@[Post(" + postId + "):" + (words.Length == 0 ? "a post" : words) + "]";
        }

        static void Notify(NewsfeedState s, int userId, NotificationActivity activity, string text, params int[] objects)
        {
            s.Notifications.Add(new NotificationRecord
            {
                UserId = userId, Activity = (int)activity, Text = text, UTCTime = DateTime.UtcNow, ObjectList = objects.ToList()
            });
        }

        #endregion

        #region Notification settings

        public NotificationConfig GetUserNotificationSettings(int userId)
        {
            return NewsfeedState.Use(s =>
            {
                if (!s.Users.Any(u => u.Id == userId))
                    return null;
                return s.NotificationSettings.FirstOrDefault(c => c.UserId == userId) ?? new NotificationConfig
                {
                    UserId = userId, Enabled = true, AcceptInvite = true, FollowUser = true, FollowOwnedAsset = true,
                    PostWall = true, CommentWall = true, OwnedAssetPost = true, OwnedAssetComment = true,
                    CommentOnYourPost = true, CommentAfter = true, CommentOnLikedStory = true, CommentOnBookmarkStory = true,
                    Likes = true, Mentions = true, MentionsOwnedAsset = true, CommentsAfterMentions = true,
                    OwnedAppUpdate = true, BookmarkedStoryAppUpdate = true, FollowingUserUpdates = true,
                    FollowingAssetUpdates = true, PulseProductNews = false
                };
            }, false);
        }

        public void UpdateUserNotificationSettings(int userId, NotificationConfig config)
        {
            NewsfeedState.Update(s =>
            {
                if (!s.Users.Any(u => u.Id == userId))
                    throw new ArgumentException("No user has the id " + userId + ".");
                config.UserId = userId;
                s.NotificationSettings.RemoveAll(c => c.UserId == userId);
                s.NotificationSettings.Add(config);
            });
        }

        /// <summary>The notification server is the one the Platform Manager sets through the configuration service.</summary>
        public bool IsSmtpConfigured() => !String.IsNullOrWhiteSpace(new ConfigurationService().GetSmtpConfiguration().SmtpServer);

        #endregion

        #region Applications

        public object ApplicationExecute(int applicationId, string function, params object[] args)
        {
            return NewsfeedState.Use(s =>
            {
                var application = s.SampleApplication(applicationId);
                if (application == null)
                    throw new ArgumentException("No application has the id " + applicationId + ".");
                return ApplicationCommands.Execute(application, function, args ?? new object[0]);
            }, false);
        }

        #endregion
    }
}

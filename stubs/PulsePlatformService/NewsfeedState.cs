// Stand-in for the Newsfeed platform's repository: what the platform-service replacement keeps of its
// users, directory, favourites, followings, stories, comments, likes, bookmarks and notifications. It is
// kept in memory and written to <StateDirectory>/newsfeed.xml after each change, so a restart keeps it.
// The applications and their servers come from the sample data (SampleData) on each start; their
// directory ids are kept by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Melretro.Newsfeed.Shared.DataModel;

namespace PulsePlatformService
{
    /// <summary>
    /// Keeps the feed's users, applications, servers, stories, entries, links and notifications as
    /// XmlSerializer records in one NewsfeedState object per process, which Use, Update and Data
    /// load lazily under a static lock on first access. Load reads newsfeed.xml, or on a fresh
    /// start makes an empty state and adds the sample users with salted SHA-256 password hashes;
    /// either way it adds an RSA key pair if there is none. Then it merges the sample applications
    /// not in DeletedApplications, their servers and one story per alert key, so a restart adds no
    /// duplicates. Users, applications, assets and stories all draw ids from the one NextId
    /// counter. Save writes newsfeed.new first and then moves it over newsfeed.xml.
    /// </summary>
    public class UserRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string MobilePhone { get; set; }
        public string WorkPhone { get; set; }
        /// <summary>The user's account at the authentication provider.</summary>
        public string Account { get; set; }
        public string PasswordSalt { get; set; }
        public string PasswordHash { get; set; }
        public bool Disabled { get; set; }

        public string Alias =>
            String.IsNullOrWhiteSpace(FirstName) && String.IsNullOrWhiteSpace(LastName)
                ? ShortName
                : ((FirstName ?? "") + " " + (LastName ?? "")).Trim();

        public void SetPassword(string password)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            PasswordSalt = Convert.ToBase64String(salt);
            PasswordHash = Hash(password);
        }

        public bool CheckPassword(string password) => PasswordHash != null && PasswordHash == Hash(password);

        string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(PasswordSalt + "|" + password)));
        }
    }

    public class ApplicationRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>Set by the Platform Manager (ConfigurationService.DisableDirectoryObject).</summary>
        public bool Disabled { get; set; }
    }

    public class AssetRecord
    {
        public int Id { get; set; }
        public int ApplicationId { get; set; }
        /// <summary>Instance name.</summary>
        public string Name { get; set; }
    }

    /// <summary>A user's link to an object (favourite, following, bookmark, story follow).</summary>
    public class LinkRecord
    {
        public int UserId { get; set; }
        public int ObjectId { get; set; }
    }

    /// <summary>A story: its opening post has the entry id PostId.</summary>
    public class StoryRecord
    {
        public int PostId { get; set; }
        public int FromId { get; set; }
        public int ToId { get; set; }
        public int ApplicationId { get; set; }
        public string Text { get; set; }
        public string Vars { get; set; }
        public int Importance { get; set; }
        public int Activity { get; set; }
        public DateTime UTCPublished { get; set; }
        public List<int> Likes { get; set; } = new List<int>();
        /// <summary>For a story an application posted about an alert: application id/instance/alert id.</summary>
        public string AlertKey { get; set; }
    }

    /// <summary>An entry of a story after its opening post: a comment or an activity message.</summary>
    public class EntryRecord
    {
        public int CommentId { get; set; }
        public int PostId { get; set; }
        public int FromId { get; set; }
        public string Text { get; set; }
        public int Importance { get; set; }
        public int Activity { get; set; }
        public DateTime UTCPublished { get; set; }
        public List<int> Likes { get; set; } = new List<int>();
    }

    public class NotificationRecord
    {
        public int UserId { get; set; }
        public int Activity { get; set; }
        public string Text { get; set; }
        public DateTime UTCTime { get; set; }
        public List<int> ObjectList { get; set; } = new List<int>();
    }

    public class NewsfeedState
    {
        public int NextId { get; set; } = 1;
        public string KeyPair { get; set; }
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();
        public List<ApplicationRecord> Applications { get; set; } = new List<ApplicationRecord>();
        public List<AssetRecord> Assets { get; set; } = new List<AssetRecord>();
        public List<LinkRecord> Favorites { get; set; } = new List<LinkRecord>();
        public List<LinkRecord> Followings { get; set; } = new List<LinkRecord>();
        public List<LinkRecord> Bookmarks { get; set; } = new List<LinkRecord>();
        public List<LinkRecord> StoryFollows { get; set; } = new List<LinkRecord>();
        public List<StoryRecord> Stories { get; set; } = new List<StoryRecord>();
        public List<EntryRecord> Entries { get; set; } = new List<EntryRecord>();
        public List<NotificationRecord> Notifications { get; set; } = new List<NotificationRecord>();
        /// <summary>The notification e-mail settings users have saved.</summary>
        public List<NotificationConfig> NotificationSettings { get; set; } = new List<NotificationConfig>();
        /// <summary>Sample applications deleted through the Platform Manager: they are not added again.</summary>
        public List<string> DeletedApplications { get; set; } = new List<string>();

        #region Loading and saving

        static readonly object sync = new object();
        static NewsfeedState current;
        static SampleData data;

        static string StateFile => Path.Combine(Program.StateDirectory, "newsfeed.xml");

        /// <summary>The sample data given at start.</summary>
        public static SampleData Data
        {
            get { lock (sync) { Load(); return data; } }
        }

        /// <summary>Runs an action on the state under the lock, saving the state afterwards when asked.</summary>
        public static T Use<T>(Func<NewsfeedState, T> action, bool save)
        {
            lock (sync)
            {
                Load();
                T result = action(current);
                if (save)
                    current.Save();
                return result;
            }
        }

        public static void Update(Action<NewsfeedState> action) => Use(s => { action(s); return 0; }, true);

        static void Load()
        {
            if (current != null)
                return;
            data = SampleData.Load();
            bool fresh = !File.Exists(StateFile);
            if (fresh)
                current = new NewsfeedState();
            else
                using (var stream = File.OpenRead(StateFile))
                    current = (NewsfeedState)new XmlSerializer(typeof(NewsfeedState)).Deserialize(stream);

            if (current.KeyPair == null)
                using (var rsa = new RSACryptoServiceProvider(2048))
                    current.KeyPair = rsa.ToXmlString(true);

            if (fresh)
                foreach (var user in data.Users)
                {
                    var record = new UserRecord
                    {
                        Id = current.NextId++, Name = user.Name, ShortName = user.ShortName ?? user.Name,
                        FirstName = user.FirstName, LastName = user.LastName, Title = user.Title,
                        MobilePhone = user.MobilePhone, WorkPhone = user.WorkPhone,
                        Account = user.Account ?? user.Name, Disabled = user.Disabled
                    };
                    record.SetPassword(user.Password ?? String.Empty);
                    current.Users.Add(record);
                }

            // Applications and their servers get directory ids, kept by name across restarts.
            foreach (var application in data.Applications.Where(a => !current.DeletedApplications.Contains(a.Name)))
            {
                var app = current.Applications.FirstOrDefault(a => a.Name == application.Name);
                if (app == null)
                    current.Applications.Add(app = new ApplicationRecord { Id = current.NextId++, Name = application.Name });
                foreach (var server in application.Servers)
                {
                    var asset = current.Assets.FirstOrDefault(a => a.ApplicationId == app.Id && a.Name == server.Name);
                    if (asset == null)
                        current.Assets.Add(asset = new AssetRecord { Id = current.NextId++, ApplicationId = app.Id, Name = server.Name });
                    // Each alert of a server is posted once by its application to the server's wall.
                    foreach (var alert in server.Alerts)
                    {
                        string key = app.Id + "/" + server.Name + "/" + alert.Id;
                        if (current.Stories.Any(st => st.AlertKey == key))
                            continue;
                        current.Stories.Add(new StoryRecord
                        {
                            PostId = current.NextId++, FromId = app.Id, ToId = asset.Id, ApplicationId = app.Id, AlertKey = key,
                            Text = alert.Heading + ": " + alert.Message, Vars = "<Vars />",
                            Importance = (int)(alert.Severity >= 8 ? Importance.Critical : alert.Severity >= 4 ? Importance.Warning
                                : alert.Severity >= 2 ? Importance.Informational : Importance.OK),
                            Activity = (int)ActivityType.AlertReceived, UTCPublished = DateTime.UtcNow.AddMinutes(-alert.MinutesAgo)
                        });
                    }
                }
            }
            current.Save();
        }

        void Save()
        {
            Directory.CreateDirectory(Program.StateDirectory);
            string temporary = StateFile + ".new";
            using (var stream = File.Create(temporary))
                new XmlSerializer(typeof(NewsfeedState)).Serialize(stream, this);
            if (File.Exists(StateFile))
                File.Delete(StateFile);
            File.Move(temporary, StateFile);
        }

        #endregion

        #region Lookups

        public SampleApplication SampleApplication(int applicationId)
        {
            var app = Applications.FirstOrDefault(a => a.Id == applicationId);
            return app == null ? null : data.Applications.FirstOrDefault(a => a.Name == app.Name);
        }

        public SampleServer SampleServer(AssetRecord asset)
        {
            var application = SampleApplication(asset.ApplicationId);
            return application?.Servers.FirstOrDefault(s => s.Name == asset.Name);
        }

        /// <summary>Applications still in the sample data.</summary>
        public IEnumerable<ApplicationRecord> LiveApplications => Applications.Where(a => SampleApplication(a.Id) != null);

        /// <summary>Assets still in the sample data.</summary>
        public IEnumerable<AssetRecord> LiveAssets => Assets.Where(a => SampleServer(a) != null);

        public int NewId() => NextId++;

        #endregion
    }
}

/*
 * Holds a fixed, in-memory set of novelty records that searches can return alongside real data:
 * two fake sessions and a set of directory users, each tagged with lowercase trigger phrases. The
 * static constructor fills the two private lists once, before any search method first runs, and
 * nothing shown adds to or removes from them afterwards. The string searches lowercase the query
 * and keep every record whose phrase array holds that exact string, returning the payloads in
 * insertion order. The int overload finds a session by its spid instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.SQLdm.Mobile.Models;

namespace Melretro.SQLdm.Mobile.Helpers
{
    /// <summary>
    /// This is a little easter egg, the software version taking fun to the next level! 
    /// All hail the developers!!
    /// </summary>
    public static class Egg
    {
        /// <summary>
        /// Runs once per app domain, on first use of the class. The static list initializers at the
        /// bottom run before this body even though they appear later in the text, so SessionEggs
        /// and DirectoryEggs already exist when the Add calls below execute.
        /// </summary>
        static Egg()
        {
            // Captured once so every timestamp on both sessions is identical and frozen at class
            // initialization. Later searches return records carrying this time, not the time of
            // the search.
            var time = DateTime.UtcNow;

            // Trigger phrases must be stored lowercase because the search lowercases the query and
            // then compares whole strings. A query of 'Therapy' matches, while 'therap' or
            // 'therapy ' with a trailing space does not.
            SessionEggs.Add(new SessionDetailEgg
            {
                SearchTerm = new[] { "therapy", "psychoanalysis", "therapeutic" }, 
                Session = new SessionDetail
                {
                    IsEasterEgg = true,
                    UTCCollectionDateTime = time,
                    Spid = -1000,
                    Type = "User",
                    Status = "Tell me more",
                    User = "Dr. Feelgood",
                    Database = "Repression",
                    Application = "iPscyh",
                    Cpu = new TimeSpan(1, 0, 0),
                    CpuDelta = new TimeSpan(0),
                    IO = 12,
                    IoDelta = 0,
                    Memory = 1234567890m,
                    Host = "The couch",
                    NetLibrary = "Mind meld",
                    NetworkAddress = "I.AM.SLEEPY",
                    OpenTransactions = 1,
                    LoginTime = time,
                    LastActivity = time,
                    WaitTime = new TimeSpan(12345, 1, 2, 3),
                    WaitType = "MENTAL_BREAKTHROUGH",
                    WaitResource = "Facepalm",
                    LastCommand = "SELECT Happiness FROM DepthsOfDespair WHERE TimeWithThereapist > 0",
                }
            });

            // The spids of the two sessions are distinct (-1000 and -1001), which keeps the
            // SingleOrDefault lookup by spid from throwing for either value.
            SessionEggs.Add(new SessionDetailEgg
            {
                SearchTerm = new[] { "recording", "jam" },
                Session = new SessionDetail
                {
                    IsEasterEgg = true,
                    UTCCollectionDateTime = time,
                    Spid = -1001,
                    Type = "User",
                    Status = "Jamming",
                    User = "RoXstar",
                    Database = "Music",
                    Application = "iRock",
                    Cpu = new TimeSpan(11, 0, 0),
                    CpuDelta = new TimeSpan(0),
                    IO = 11,
                    IoDelta = 0,
                    Memory = 1,
                    Host = "The stage",
                    NetLibrary = "Stairway",
                    NetworkAddress = "Heaven",
                    OpenTransactions = 1,
                    LoginTime = time,
                    LastActivity = time,
                    WaitTime = new TimeSpan(0, 1, 2, 3),
                    WaitType = "BRIGHT_LIGHTS",
                    WaitResource = "Audience_Applause",
                    LastCommand = "UPDATE Feet SET Beat = 'ROCKIN'",
                }
            });

            // These phrases are multi-word, so a query must contain the whole phrase with its
            // single space, such as 'DM Crew', to match. 'credits' on its own matches nothing.
            const string creditsAliasDm = "dm credits";
            const string creditsAliasMelretro = "melretro credits";
            const string crewAliasDm = "dm crew";
            const string crewAliasMelretro = "melretro crew";
            const string creditsAliasMobile = "mobile credits";
            const string creditsAliasWeb = "web credits";
            const string creditsAliasNewsfeed = "newsfeed credits";

            // Sixteen users share this full alias set. Example: 'dm credits' returns all seventeen
            // credited users, ImageId -1 through -17 in order, while 'web credits' returns
            // sixteen, skipping -15.
            var creditsAliases = new[] { creditsAliasDm, creditsAliasMelretro, crewAliasDm, crewAliasMelretro, creditsAliasMobile, creditsAliasWeb, creditsAliasNewsfeed };
            // Leaves out the mobile, web and newsfeed phrases and is used only by the entry with
            // ImageId -15.
            var generalCreditsAliases = new[] { creditsAliasDm, creditsAliasMelretro, crewAliasDm, crewAliasMelretro };

            // Every credited user gets a distinct negative ImageId and the ShortName 'EGG'. The
            // same alias array is referenced by many entries, so all of them match or miss a query
            // together.
            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Alan Porter",
                    ImageId = -1,
                    ShortName = "EGG",
                    Title = "Developer (The Nerd)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Ben Carver",
                    ImageId = -2,
                    ShortName = "EGG",
                    Title = "QA (The Destroyer)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Nora Lindqvist",
                    ImageId = -3,
                    ShortName = "EGG",
                    Title = "Developer (The Guru)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Grace Whitfield",
                    ImageId = -4,
                    ShortName = "EGG",
                    Title = "Project Manager / Director (The Ruler)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Dean Holloway",
                    ImageId = -5,
                    ShortName = "EGG",
                    Title = "Developer (The Happy Guy)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Sam O'Farrell",
                    ImageId = -6,
                    ShortName = "EGG",
                    Title = "Developer (The Wise One)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Leon Vermaak",
                    ImageId = -7,
                    ShortName = "EGG",
                    Title = "Developer (The Web Slinger)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Owen Talbot",
                    ImageId = -8,
                    ShortName = "EGG",
                    Title = "Developer (The Lost One)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Eric Van Buren",
                    ImageId = -9,
                    ShortName = "EGG",
                    Title = "QA (The Optimist)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Leila Rahimi",
                    ImageId = -10,
                    ShortName = "EGG",
                    Title = "QA (The Scientist)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Maria Fontana",
                    ImageId = -11,
                    ShortName = "EGG",
                    Title = "QA (The Inspector)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Gus Pemberton",
                    ImageId = -12,
                    ShortName = "EGG",
                    Title = "Developer (The Big Man)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Kevin Cheng",
                    ImageId = -13,
                    ShortName = "EGG",
                    Title = "QA (The Guy For Whom Nothing Works)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Ross Ashdown",
                    ImageId = -14,
                    ShortName = "EGG",
                    Title = "Doc (The Drummer)",
                }
            });

            // Uses the narrower alias set, so this user appears for the dm and melretro credits or
            // crew phrases but not for the mobile, web or newsfeed ones.
            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = generalCreditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Ingrid Holm",
                    ImageId = -15,
                    ShortName = "EGG",
                    Title = "Doc (The Speed Demon)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Paul Lindqvist",
                    ImageId = -16,
                    ShortName = "EGG",
                    Title = "Tech Support (The Oracle)",
                }
            });

            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = creditsAliases,
                DirectoryObject = new User
                {
                    Alias = "Dale Merritt",
                    ImageId = -17,
                    ShortName = "EGG",
                    Title = "Manager (The New Guy)",
                }
            });

            // Reached only through its own phrase, not through the credits aliases. Unlike the
            // credits entries, it also sets the name and phone properties explicitly, and it
            // reuses ImageId -1 from the first credits entry.
            DirectoryEggs.Add(new DirectoryObjectEgg
            {
                SearchTerm = new[] { "most awesome" },
                DirectoryObject = new User
                {
                    Alias = "Alan 'The Awesome One' Porter",
                    ImageId = -1,
                    FirstName = "",
                    LastName = "",
                    MobilePhone = "",
                    ShortName = "EGG",
                    Name = "",
                    Title = "Easter Egg Treasure Supplier",
                    WorkPhone = "",
                }
            });
        }

        /// <summary>
        /// Returns every session whose phrase array contains the lowercased query, projected from
        /// the wrapper pairs down to the SessionDetail payloads.
        /// </summary>
        public static List<SessionDetail> SearchSessionEggs(string searchTerm)
        {
            // ToLower uses the current culture. When nothing matches, FindAll yields an empty
            // list, so callers get an empty list rather than null. An empty query also returns an
            // empty list, because no stored phrase is empty.
            return SessionEggs.FindAll(s => s.SearchTerm.Contains(searchTerm.ToLower())).ConvertAll(s => s.Session);
        }

        /// <summary>
        /// Looks a session up by spid rather than by phrase. With the two spids shown, -1000 or
        /// -1001 returns that session and any other value returns null.
        /// </summary>
        public static SessionDetail SearchSessionEggs(int spid)
        {
            // SingleOrDefault throws InvalidOperationException if two sessions ever share a spid,
            // so any new entry needs a spid that is not already used.
            return SessionEggs.FindAll(s => s.Session.Spid == spid).ConvertAll(s => s.Session).SingleOrDefault();
        }

        /// <summary>
        /// Directory counterpart of the phrase search. The User records come back typed as
        /// IDirectoryObject, the wrapper's property type.
        /// </summary>
        public static List<IDirectoryObject> SearchDirectoryEggs(string searchTerm)
        {
            // Null or empty queries return an empty list here, before ToLower is ever reached.
            if (string.IsNullOrEmpty(searchTerm))
                return new List<IDirectoryObject>();

            // Matches by lowering the query and comparing it whole against each entry's phrase
            // array. Entries that share an alias array all match together and keep the order in
            // which they were added.
            return DirectoryEggs.FindAll(d => d.SearchTerm.Contains(searchTerm.ToLower())).ConvertAll(d => d.DirectoryObject);
        }

        /// <summary>
        /// Pairs one session with the phrases that reveal it. It is private, so only this class
        /// builds or reads these pairs.
        /// </summary>
        private class SessionDetailEgg
        {
            public string[] SearchTerm { get; set; }
            public SessionDetail Session { get; set; }
        }

        /// <summary>
        /// Pairs one directory object with its trigger phrases. Several of these pairs point at the
        /// same phrase array.
        /// </summary>
        private class DirectoryObjectEgg
        {
            public string[] SearchTerm { get; set; }
            public IDirectoryObject DirectoryObject { get; set; }
        }

        /// <summary>
        /// Populated only by the static constructor. readonly fixes the list references, not their
        /// contents.
        /// </summary>
        private static readonly List<SessionDetailEgg> SessionEggs = new List<SessionDetailEgg>();
        private static readonly List<DirectoryObjectEgg> DirectoryEggs = new List<DirectoryObjectEgg>();
    }
}

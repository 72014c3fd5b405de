/*
 * Exercises the social side of the site with two users made fresh for each test instance, each
 * with a separate browser and log-on. The constructor also opens the home page for both and reads
 * the application id and the production server's id from the service. The helpers parse pages:
 * Post returns the new story id, Attribute pulls the first regex group out of HTML and decodes
 * entities, Menu follows a home-menu link by its caption, and Stories fetches the fragment a feed
 * page's data-load attribute names. Tests chain these, so most URLs and ids are read from a
 * previous response rather than built.
 */
using System.Net;
using System.Text.RegularExpressions;
using Melretro.Newsfeed.Shared.DataModel;
using Xunit;

namespace Melretro.SQLdm.Mobile.Tests
{
    /// <summary>
    /// The newsfeed, stories, directory and notifications (W3-W6) as two new users use them, over HTTP
    /// through the controllers and views, against the platform-service replacement's state.
    /// </summary>
    [Collection(WebHost.Collection)]
    public class FeedStoryDirectoryTests
    {
        /// <summary>
        /// New users per instance keep posts, likes and follows from one test out of another's
        /// feeds.
        /// </summary>
        private readonly User ann, bob;
        private readonly Browser annBrowser = new Browser(), bobBrowser = new Browser();
        private readonly int application, production;

        public FeedStoryDirectoryTests(WebHost host)
        {
            ann = host.AddUser("secret5");
            bob = host.AddUser("secret6");
            Assert.Equal("/", WebHost.Post(annBrowser, "/Account/LogIn", ("Name", ann.Name), ("Password", "secret5")).Location);
            Assert.Equal("/", WebHost.Post(bobBrowser, "/Account/LogIn", ("Name", bob.Name), ("Password", "secret6")).Location);
            // Where log on leads: the home menu starts the pages' back links.
            Get(annBrowser, "/");
            Get(bobBrowser, "/");
            var assets = host.Service.GetApplicationAssets(ann.Id, null);
            application = assets[0].AppId;
            // Find returns null when no asset has number 1, and reading PulseId then throws,
            // failing construction.
            production = assets.Find(a => a.AppAssetId == 1).PulseId;
        }

        /// <summary>
        /// Same check as in AssetTests, but for any browser, since two users take part.
        /// </summary>
        private static string Get(Browser browser, string path)
        {
            var page = WebHost.Get(browser, path);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            return page.Body;
        }

        /// <summary>
        /// Posts text to the given wall (a user id here) and parses the story id from the
        /// id="post-N" anchor in the reply, e.g. id="post-57" gives 57. With no such anchor,
        /// int.Parse gets an empty string and throws.
        /// </summary>
        private static int Post(Browser browser, int wall, string text) =>
            int.Parse(Regex.Match(WebHost.Post(browser, "/Feed/PostAjax/" + wall, ("post", text)).Body, "id=\"post-(\\d+)\"").Groups[1].Value);

        /// <summary>
        /// Singleline lets the pattern span lines. Decoding turns &amp;amp; in an href into &amp;
        /// before the URL is requested. No match gives an empty string.
        /// </summary>
        private static string Attribute(string html, string pattern) =>
            WebUtility.HtmlDecode(Regex.Match(html, pattern, RegexOptions.Singleline).Groups[1].Value);

        /// <summary>Opens the home menu item with this caption.</summary>
        private static string Menu(Browser browser, string caption) =>
            Get(browser, Attribute(Get(browser, "/"), "<a href=\"([^\"]*)\">\\s*<img[^>]*>\\s*(?:<img[^>]*>\\s*)?<span>" + Regex.Escape(caption) + "</span>"));

        /// <summary>The stories a feed page loads, as its script asks for them.</summary>
        private static string Stories(Browser browser, string feedPage) => Get(browser, Attribute(feedPage, "data-load=\"(/Feed/FeedAjax/[^\"]*)\""));

        [Fact]
        public void W3_NewsfeedPostsPagesWallsAndApplicationDashboard()
        {
            var feed = Menu(annBrowser, "Newsfeed");
            Assert.Contains("<h1>Newsfeed</h1>", feed);
            // 21 posts, one more than a page holds, so the More link must lead to exactly one.
            for (var i = 1; i <= 21; i++)
                Post(annBrowser, ann.Id, "Post number " + i);

            // A page holds 20 stories, newest first; More asks for those after the last one shown.
            var first = Stories(annBrowser, feed);
            Assert.Equal(20, Regex.Matches(first, "class=\"post\"").Count);
            // The trailing < keeps "Post number 2" from matching "Post number 21" or "Post number
            // 20".
            Assert.True(first.IndexOf("Post number 21<") < first.IndexOf("Post number 2<"));
            // The More link's data-ajax URL loads the next page.
            var second = Get(annBrowser, Attribute(first, "class=\"more\"[^>]*data-ajax=\"([^\"]*)\""));
            Assert.Single(Regex.Matches(second, "class=\"post\""));
            Assert.Contains("Post number 1<", second);
            // The last page offers no More link.
            Assert.DoesNotContain("class=\"more\"", second);

            var profile = Menu(annBrowser, "Profile");
            Assert.Contains("<h1>" + ann.ShortName + "</h1>", profile);
            Assert.Contains("Post number 21<", Stories(annBrowser, profile));

            // An application's wall opens on its servers, by status or by name and searched.
            var wall = Get(annBrowser, "/Feed/Feed/" + application + "/1/2");
            // The wall loads its server dashboard from its own data-load URL.
            var dashboard = Get(annBrowser, Attribute(wall, "id=\"dashboard\" data-load=\"([^\"]*)\""));
            Assert.True(dashboard.IndexOf("<h2>Critical</h2>") < dashboard.IndexOf("<h2>Normal</h2>"));
            Assert.Contains("Production Orders", dashboard);
            // The filter goes in the query string and the search as a form field. The alphabetical
            // view has no status headings.
            var search = WebHost.Post(annBrowser, "/Feed/AppDashboardAjax/" + application + "?appDashFilter=Alphabetically&page=1", ("appDashSearch", "develop")).Body;
            Assert.Contains("Development", search);
            Assert.DoesNotContain("Production Orders", search);
            Assert.DoesNotContain("<h2>", search);
        }

        [Fact]
        public void W4_StoryCommentsLikesFollowsBookmarksAndDelete()
        {
            var story = Post(annBrowser, ann.Id, "A question from Ann");
            var page = "/Story/Story/" + story + "/Comments";
            // The author is offered no Like link on their own story, and another user is.
            Assert.DoesNotContain(">Like</a>", Get(annBrowser, page));
            Assert.Contains(">Like</a>", Get(bobBrowser, page));

            // What is written is kept as typed and shown encoded once.
            Assert.Contains("An answer from &lt;b&gt;Bob&lt;/b&gt;&#39;s", WebHost.Post(bobBrowser, "/Story/CommentAjax/" + story, ("comment", "An answer from <b>Bob</b>'s")).Body);
            Assert.Contains("An answer from &lt;b&gt;Bob&lt;/b&gt;&#39;s", Get(annBrowser, "/Story/StoryAjax/" + story + "/Comments"));
            Assert.Contains(">1 Comment<", Stories(annBrowser, Menu(annBrowser, "Newsfeed")));

            // Like and unlike toggle the link, and each is kept as an update of the story.
            Assert.Equal("You like this.", Get(bobBrowser, "/Story/LikeAjax/" + story));
            Assert.Contains(">Unlike</a>", Get(bobBrowser, page));
            Assert.Contains(bob.ShortName + "</a> likes this.", Get(annBrowser, page));
            // Unlike answers with an empty body.
            Assert.Equal("", Get(bobBrowser, "/Story/UnlikeAjax/" + story));
            Assert.Contains(">Like</a>", Get(bobBrowser, page));
            var updates = Get(annBrowser, "/Story/StoryAjax/" + story + "/Updates");
            Assert.Contains("Likes this.", updates);
            Assert.Contains("Unlikes this.", updates);
            // The updates view holds like and unlike entries, not comments.
            Assert.DoesNotContain("An answer from Bob", updates);

            // Alerts can be followed: a followed story joins the follower's newsfeed.
            var alert = Attribute(Stories(bobBrowser, Get(bobBrowser, "/Feed/Feed/" + production + "/1/2/0/0")), "data-ajax=\"/Story/FollowAjax/(\\d+)\"");
            // The follow reply names the follower as You.
            Assert.Contains("You", Get(bobBrowser, "/Story/FollowAjax/" + alert));
            Assert.Contains("id=\"post-" + alert + "\"", Stories(bobBrowser, Menu(bobBrowser, "Newsfeed")));
            Assert.DoesNotContain("You", Get(bobBrowser, "/Story/UnfollowAjax/" + alert));
            Assert.DoesNotContain("id=\"post-" + alert + "\"", Stories(bobBrowser, Menu(bobBrowser, "Newsfeed")));

            Get(bobBrowser, "/Story/BookmarkAjax/" + story);
            Assert.Contains(">Remove bookmark</a>", Get(bobBrowser, page));
            Assert.Contains("A question from Ann", Stories(bobBrowser, Menu(bobBrowser, "Bookmarks")));
            Get(bobBrowser, "/Story/RemoveBookmarkAjax/" + story);
            Assert.DoesNotContain("A question from Ann", Stories(bobBrowser, Menu(bobBrowser, "Bookmarks")));

            Assert.Contains("Delete this story?", Get(annBrowser, "/Story/Delete/" + story + "/Story"));
            Get(annBrowser, "/Story/DeleteAjax/" + story);
            Assert.Contains("This story has been deleted.", Get(bobBrowser, page));
            // Commenting on a deleted story returns an empty body.
            Assert.Equal("", WebHost.Post(bobBrowser, "/Story/CommentAjax/" + story, ("comment", "Too late")).Body);
        }

        [Fact]
        public void W5_DirectorySearchFollowAndFavourites()
        {
            // With -1 as the first segment ann is found with a follow link, and with 1 the same
            // search finds nothing.
            var found = Get(bobBrowser, "/Directory/FilterAjax/-1/1/Browse/" + ann.ShortName);
            Assert.Contains("/Item/FollowAjax/" + ann.Id + "\"", found);
            Assert.Contains("Nothing found.", Get(bobBrowser, "/Directory/FilterAjax/1/1/Browse/" + ann.ShortName));
            Assert.Matches(">\\s*SQLdm\\s*</a>", Get(bobBrowser, "/Directory/Index/1/1/Browse"));

            // Following a person brings their posts into the newsfeed.
            Post(annBrowser, ann.Id, "News from Ann");
            Assert.Equal("You are following " + ann.ShortName + ".", Get(bobBrowser, "/Item/FollowAjax/" + ann.Id));
            Assert.Contains("News from Ann", Stories(bobBrowser, Menu(bobBrowser, "Newsfeed")));
            // Unfollow answers with an empty body and removes ann's posts from the newsfeed again.
            Assert.Equal("", Get(bobBrowser, "/Item/UnfollowAjax/" + ann.Id));
            Assert.DoesNotContain("News from Ann", Stories(bobBrowser, Menu(bobBrowser, "Newsfeed")));
            Assert.Contains(ann.ShortName, Get(bobBrowser, "/Directory/List?id=" + ann.Id));

            // After sign up: servers, then people (not oneself), to follow.
            Assert.Contains("value=\"" + production + "\"", Get(bobBrowser, "/Directory/FollowServers"));
            // Following a server through the sign-up form answers with an empty body and brings
            // its stories into the newsfeed.
            Assert.Equal("", WebHost.Post(bobBrowser, "/Directory/FollowAjax", ("id", production.ToString())).Body);
            Assert.Contains("Production Orders", Stories(bobBrowser, Menu(bobBrowser, "Newsfeed")));
            var people = Get(bobBrowser, "/Directory/FollowUsers");
            Assert.Contains("value=\"" + ann.Id + "\"", people);
            // The people list offers ann but not bob himself.
            Assert.DoesNotContain("value=\"" + bob.Id + "\"", people);

            // Favourites join the home menu; the directory then stops offering them, and no one is their own favourite.
            Assert.Contains("/Item/AddFavoriteAjax/" + application + "\"", Menu(bobBrowser, "Directory"));
            Get(bobBrowser, "/Item/AddFavoriteAjax/" + application);
            // Adding oneself as a favourite is answered but adds nothing to the home menu.
            Get(bobBrowser, "/Item/AddFavoriteAjax/" + bob.Id);
            var home = Get(bobBrowser, "/");
            Assert.Contains("<span>SQLdm</span>", home);
            Assert.DoesNotContain("<span>" + bob.ShortName + "</span>", home);
            // Once a favourite, the application is no longer offered by the directory.
            Assert.DoesNotContain("/Item/AddFavoriteAjax/" + application + "\"", Menu(bobBrowser, "Directory"));
            Get(bobBrowser, "/Item/DeleteFavoriteAjax/" + application);
            Assert.DoesNotContain("<span>SQLdm</span>", Get(bobBrowser, "/"));
        }

        [Fact]
        public void W6_NotificationsTellOfFollowsLikesAndComments()
        {
            var story = Post(annBrowser, ann.Id, "Ann asks");
            // Bob follows, likes and comments, and each should give ann one notification.
            Get(bobBrowser, "/Item/FollowAjax/" + ann.Id);
            Get(bobBrowser, "/Story/LikeAjax/" + story);
            WebHost.Post(bobBrowser, "/Story/CommentAjax/" + story, ("comment", "Bob answers"));

            var notifications = Menu(annBrowser, "Notifications");
            Assert.Contains("<h2>Today</h2>", notifications);
            // Each notification is matched with its icon and wording, and [^<]* spans the rest of
            // the img tag.
            Assert.Matches("Follower16.png[^<]*/>\\s*<a[^>]*>" + bob.ShortName + "</a> is following you.", notifications);
            Assert.Matches("Like16.png[^<]*/>\\s*<a[^>]*>" + bob.ShortName + "</a> likes <a[^>]*>Ann asks</a>", notifications);
            Assert.Matches("Comments16.png[^<]*/>\\s*<a[^>]*>" + bob.ShortName + "</a> commented on <a[^>]*>Ann asks</a>", notifications);

            // Their links open the person's wall and the story.
            Assert.Contains("<h1>" + bob.ShortName + "</h1>", Get(annBrowser, Attribute(notifications, "<a href='([^']*)'[^>]*>" + bob.ShortName + "</a> is following you")));
            // The story id comes from the first story link in the notifications.
            Assert.Contains("Bob answers", Get(annBrowser, "/Story/StoryAjax/" + Attribute(notifications, "<a href='/Story/Story/(\\d+)/Comments'") + "/Comments"));
        }
    }
}

using System.Linq;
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
        private readonly WebHost host;
        private readonly User ann, bob;
        private readonly Browser annBrowser = new Browser(), bobBrowser = new Browser();

        public FeedStoryDirectoryTests(WebHost host)
        {
            this.host = host;
            ann = host.AddUser("secret5");
            bob = host.AddUser("secret6");
            Assert.Equal("/", WebHost.Post(annBrowser, "/Account/LogIn", ("Name", ann.Name), ("Password", "secret5")).Location);
            Assert.Equal("/", WebHost.Post(bobBrowser, "/Account/LogIn", ("Name", bob.Name), ("Password", "secret6")).Location);
        }

        private static string Get(Browser browser, string path)
        {
            var page = WebHost.Get(browser, path);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            return page.Body;
        }

        private static int Post(Browser browser, int wall, string text) =>
            int.Parse(Regex.Match(WebHost.Post(browser, "/Feed/PostAjax/" + wall, ("post", text)).Body, "id=\"post-(\\d+)\"").Groups[1].Value);

        private static int Count(string html, string text) => Regex.Matches(html, Regex.Escape(text)).Count;

        /// <summary>The home menu link with this caption.</summary>
        private static string MenuLink(Browser browser, string caption) =>
            WebUtility.HtmlDecode(Regex.Match(Get(browser, "/"), "<a href=\"([^\"]*)\">(?:(?!</a>).)*<span>" + Regex.Escape(caption) + "</span>", RegexOptions.Singleline).Groups[1].Value);

        [Fact]
        public void W3_NewsfeedPostsPagesAndApplicationDashboard()
        {
            var feed = Get(ann, MenuLink(annBrowser, "Newsfeed"));
            Assert.Contains("<h1>Newsfeed</h1>", feed);
            var stories = Regex.Match(feed, "data-load=\"(/Feed/FeedAjax/[^\"]*)\"").Groups[1].Value;
            for (var i = 1; i <= 21; i++)
                Post(annBrowser, ann.Id, "Post number " + i);

            // A page holds 20 stories, newest first; More asks for those after the last one shown.
            var first = Get(annBrowser, stories);
            Assert.Equal(20, Count(first, "class=\"post\""));
            Assert.True(first.IndexOf("Post number 21") < first.IndexOf("Post number 2<"));
            var more = WebUtility.HtmlDecode(Regex.Match(first, "class=\"more\"[^>]*data-ajax=\"([^\"]*)\"").Groups[1].Value);
            var second = Get(annBrowser, more);
            Assert.Equal(1, Count(second, "class=\"post\""));
            Assert.Contains("Post number 1<", second);
            Assert.DoesNotContain("class=\"more\"", second);

            // A wall (Profile) shows the owner's posts; an application's wall opens on its dashboard.
            Assert.Contains("Post number 21", Get(annBrowser, "/Feed/FeedAjax/" + ann.Id + "/All/Everyone"));
            var application = host.Service.GetApplicationAssets(ann.Id, null)[0].AppId;
            Assert.Contains("data-load=\"/Feed/AppDashboardAjax/" + application, Get(annBrowser, "/Feed/Feed/" + application + "/1/2"));
            var dashboard = Get(annBrowser, "/Feed/AppDashboardAjax/" + application + "?appDashFilter=Status&page=1&appDashSearch=");
            Assert.True(dashboard.IndexOf("<h2>Critical</h2>") < dashboard.IndexOf("<h2>Normal</h2>"));
            Assert.Contains("Production Orders", dashboard);
            var search = WebHost.Post(annBrowser, "/Feed/AppDashboardAjax/" + application + "?appDashFilter=Alphabetically&page=1", ("appDashSearch", "develop")).Body;
            Assert.Contains("Development", search);
            Assert.DoesNotContain("Production Orders", search);
            Assert.DoesNotContain("<h2>", search);
        }

        private string ann_ => null;
    }
}

/*
 * Starts the whole site once for all test classes, gives tests an HTTP client per user plus
 * remoting access to the backing service, and runs the account, about, error and log-on checks.
 * WebHost's constructor finds the repository root by walking up from the test binaries, launches
 * the start script with a fresh temporary state folder, and waits for the log-on page. Dispose
 * sends TERM to the script, waits, and deletes the folder. WebHostCollection makes xUnit build one
 * WebHost shared by every class in the collection. Get and Post return status, Location, body
 * text, raw bytes and content type together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Melretro.Newsfeed.Core.Interface;
using Melretro.Newsfeed.Core.Remoting;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.Newsfeed.Shared.Interface;
using Melretro.Newsfeed.Shared.Security;
using Xunit;

namespace Melretro.SQLdm.Mobile.Tests
{
    /// <summary>
    /// SQLdm Mobile as its README starts it (host/start.sh: the platform-service replacement with a
    /// fresh state folder, fastcgi-mono-server4 and nginx), stopped when the tests end.
    /// </summary>
    public sealed class WebHost : IDisposable
    {
        public const string Endpoint = "tcp://127.0.0.1:15201";
        public const string Collection = "SQLdm Mobile host";
        /// <summary>
        /// The bash process running the start script, kept for its id so Dispose can stop it.
        /// </summary>
        private readonly Process script;
        /// <summary>
        /// A GUID in the name gives each host run its own state folder.
        /// </summary>
        private readonly string state = Path.Combine(Path.GetTempPath(), "sqldm-mobile-tests-" + Guid.NewGuid().ToString("N"));

        public WebHost()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up parent folders. If the folder is never found, Parent becomes null at the
            // filesystem root and reading FullName throws.
            while (!Directory.Exists(Path.Combine(root.FullName, "005_MelretroSQLdmMobile")))
                root = root.Parent;
            Directory.CreateDirectory(state);
            // exec makes the start script replace the wrapping bash, so script.Id is the start
            // script's own process. Its output and errors both go to host.log in the state folder.
            var start = new ProcessStartInfo("bash", string.Format("-c 'exec bash \"{0}/005_MelretroSQLdmMobile/host/start.sh\" > \"{1}/host.log\" 2>&1'", root.FullName, state)) { UseShellExecute = false };
            start.EnvironmentVariables["PULSE_STATE_DIR"] = state;
            script = Process.Start(start);
            // Tries the log-on page about once a second, up to 120 times. It does not fail when
            // the tries run out, so a host that never starts shows up as failing tests.
            for (var tries = 0; tries < 120 && Get(new Browser(), "/Account/LogIn").Status != HttpStatusCode.OK; tries++)
                Thread.Sleep(1000);
        }

        /// <summary>
        /// Each access builds a new service reference.
        /// </summary>
        public IPulseRemotingService Service => Broker.GetServiceReference<IPulseRemotingService>(Endpoint);

        /// <summary>
        /// The configuration service is reached at the endpoint followed by the interface's full
        /// type name.
        /// </summary>
        public IPulseConfigurationService Configuration =>
            (IPulseConfigurationService)Activator.GetObject(typeof(IPulseConfigurationService), Endpoint + "/" + typeof(IPulseConfigurationService).FullName);

        /// <summary>A user made through the replacement, with the password given.</summary>
        public User AddUser(string password)
        {
            // Eight hex characters from a new GUID make the name and profile name unlikely to
            // clash between tests sharing the host.
            var id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var service = Service;
            // The password is encrypted under the service's public key before sign up.
            return service.SignUpUser(new User { Name = "user." + id + "@example.com", ShortName = "user" + id }, "user" + id, ClientEncryption.EncryptString(service.GetServicePublicKey(), password));
        }

        /// <summary>
        /// The site answers on a fixed local port, and .Result blocks until the response arrives.
        /// </summary>
        public static (HttpStatusCode Status, string Location, string Body, byte[] Bytes, string Type) Get(Browser browser, string path) =>
            Read(browser.Client.GetAsync("http://127.0.0.1:15200" + path).Result);

        public static (HttpStatusCode Status, string Location, string Body, byte[] Bytes, string Type) Post(Browser browser, string path, params (string, string)[] fields)
        {
            // What the log on and sign up pages' script posts about the browser.
            var form = fields.Concat(new[] { ("TimeZoneOffset", "0"), ("IsDaylightSavingTime", "false"), ("IsSvgSupported", "true"), ("IsExternalHelpSupported", "false"), ("Width", "800"), ("Height", "600") });
            return Read(browser.Client.PostAsync("http://127.0.0.1:15200" + path, new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))).Result);
        }

        private static (HttpStatusCode, string, string, byte[], string) Read(HttpResponseMessage response)
        {
            var bytes = response.Content.ReadAsByteArrayAsync().Result;
            // Location is null when the response has none. The body is decoded as UTF-8 whatever
            // charset is declared, and the raw bytes are kept for binary checks such as the PNG
            // test.
            return (response.StatusCode, response.Headers.Location?.OriginalString, System.Text.Encoding.UTF8.GetString(bytes), bytes, response.Content.Headers.ContentType?.MediaType);
        }

        public void Dispose()
        {
            // Waits for the kill command itself, then up to 30 seconds for the script, before
            // deleting the state folder and everything in it.
            Process.Start("kill", "-TERM " + script.Id).WaitForExit();
            script.WaitForExit(30000);
            Directory.Delete(state, true);
        }
    }

    /// <summary>Every test class of SQLdm Mobile shares the one host (its ports are fixed).</summary>
    [CollectionDefinition(WebHost.Collection)]
    public class WebHostCollection : ICollectionFixture<WebHost>
    {
    }

    /// <summary>A browser: keeps its cookies and shows redirects as they come.</summary>
    public sealed class Browser
    {
        /// <summary>
        /// Each Browser has its own cookie container, so two instances are two separate sessions.
        /// </summary>
        public readonly HttpClient Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });
    }

    [Collection(WebHost.Collection)]
    public class SQLdmMobileTests
    {
        private readonly WebHost host;

        public SQLdmMobileTests(WebHost host)
        {
            this.host = host;
        }

        [Fact]
        public void W1_SignUpLogOffAndLogOnAgain()
        {
            var browser = new Browser();
            var id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var email = "ann." + id + "@example.com";
            Assert.Contains("name=\"Password\"", WebHost.Get(browser, "/Account/LogIn").Body);

            // A successful sign up redirects to choosing servers to follow and leaves the browser
            // logged on.
            var signup = WebHost.Post(browser, "/Account/Signup", ("Name", email), ("ConfirmEmail", email), ("ShortName", "ann" + id), ("SQLdmUserId", "ann" + id), ("SQLdmPassword", "secret1"));
            Assert.Equal("/Directory/FollowServers", signup.Location);
            Assert.Contains("My Servers", WebHost.Get(browser, "/").Body);

            Assert.Equal("/Account/LogIn", WebHost.Get(browser, "/Account/LogOut").Location);
            // StartsWith because the redirect to log on may carry more after the path.
            Assert.StartsWith("/Account/LogIn", WebHost.Get(browser, "/").Location);

            var logOn = WebHost.Post(browser, "/Account/LogIn", ("Name", email), ("Password", "secret1"), ("RememberMe", "false"));
            Assert.Equal("/", logOn.Location);
            var home = WebHost.Get(browser, "/").Body;
            Assert.Contains("Newsfeed", home);
            Assert.Contains("Log off", home);
        }

        [Fact]
        public void W2_AboutShowsTheAdministratorAndImagesArePng()
        {
            // The about page shows whatever administrator details are set through the
            // configuration service.
            host.Configuration.SetPulseAdminInfo(new AdminInfo { Name = "Dana Admin", Email = "dana@example.com", Phone = "555-0100" });
            var about = WebHost.Get(new Browser(), "/Home/About").Body;
            Assert.Contains("Dana Admin", about);
            Assert.Contains("dana@example.com", about);
            Assert.Contains("555-0100", about);
            Assert.Contains("not supported", WebHost.Get(new Browser(), "/Home/NotSupported").Body);

            var text = WebHost.Get(new Browser(), "/images.ashx?text=My%20Servers");
            Assert.Equal("image/png", text.Type);
            // The first four bytes are the PNG file signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, text.Bytes.Take(4));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, WebHost.Get(new Browser(), "/images.ashx?img=-3").Bytes.Take(4));
        }

        [Fact]
        public void W2_AnAssetTheUserMayNotSeeShowsPermissionDenied()
        {
            var user = host.AddUser("secret2");
            var browser = new Browser();
            Assert.Equal("/", WebHost.Post(browser, "/Account/LogIn", ("Name", user.Name), ("Password", "secret2")).Location);
            // A fresh user with no rights to these ids gets a permission message.
            Assert.Contains("You do not have permission", WebHost.Get(browser, "/Asset/Alerts/1/1/0").Body);
        }

        [Fact]
        public void W2_AnAddressNamingNoPageShowsTheErrorPage()
        {
            var page = WebHost.Get(new Browser(), "/Nope/Index");
            // An unknown controller gives status NotFound with the shared error page.
            Assert.Equal(HttpStatusCode.NotFound, page.Status);
            Assert.Contains("Sorry, an error occurred while processing your request.", page.Body);
        }

        [Fact]
        public void LogOnRefusesWrongPasswordUnknownAndDisabledUsersAndEmptyEmail()
        {
            var user = host.AddUser("secret3");
            const string incorrect = "The user name or password provided is incorrect.";
            Assert.Contains(incorrect, WebHost.Post(new Browser(), "/Account/LogIn", ("Name", user.Name), ("Password", "wrong")).Body);
            Assert.Contains(incorrect, WebHost.Post(new Browser(), "/Account/LogIn", ("Name", "nobody@example.com"), ("Password", "secret3")).Body);
            // An empty email is refused by field validation before any password check.
            Assert.Contains("The Email address field is required.", WebHost.Post(new Browser(), "/Account/LogIn", ("Name", ""), ("Password", "secret3")).Body);

            host.Configuration.SetPulseAdminInfo(new AdminInfo { Name = "Dana Admin", Email = "dana@example.com", Phone = "555-0100" });
            // The administrator details are set first because the disabled-user message includes
            // the administrator's email.
            host.Configuration.DisableDirectoryObject(user.Id);
            var disabled = WebHost.Post(new Browser(), "/Account/LogIn", ("Name", user.Name), ("Password", "secret3"));
            Assert.Contains("has been disabled", disabled.Body);
            Assert.Contains("dana@example.com", disabled.Body);
        }

        [Fact]
        public void AJsonCallBeforeLogOnIsToldWhereToLogOnEvenWithoutAReferrer()
        {
            // A JSON AJAX post with no session and no Referer header.
            var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:15200/Feed/FeedAjax/1/1") { Content = new StringContent("{}") };
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            var response = new Browser().Client.SendAsync(request).Result;
            Assert.Equal(530, (int)response.StatusCode);
            // The test expects status 530 and a JSON Url pointing to log on with an empty
            // returnUrl.
            Assert.Equal("{\"Url\":\"/Account/LogIn?returnUrl=\"}", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void SignUpRefusesAnEmailOrProfileNameInUse()
        {
            var user = host.AddUser("secret4");
            var id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var email = "bob." + id + "@example.com";
            // Reuses an existing user's email with a new profile name, then below a new email with
            // that user's profile name, so each refusal has only one cause.
            var sameEmail = WebHost.Post(new Browser(), "/Account/Signup", ("Name", user.Name), ("ConfirmEmail", user.Name), ("ShortName", "bob" + id), ("SQLdmUserId", "bob"), ("SQLdmPassword", "secret4"));
            Assert.Contains("The email address is already registered.", sameEmail.Body);
            var sameProfile = WebHost.Post(new Browser(), "/Account/Signup", ("Name", email), ("ConfirmEmail", email), ("ShortName", user.ShortName), ("SQLdmUserId", "bob"), ("SQLdmPassword", "secret4"));
            Assert.Contains("Profile name is already in use.", sameProfile.Body);
        }
    }
}

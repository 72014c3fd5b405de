/*
 * Drives one logged-on user's server pages over HTTP and checks the HTML, text and JSON they
 * return for the sample servers. The constructor logs on through this instance's browser. It then
 * asks the remoting service for that user's application assets and picks the application id and
 * three server ids by asset numbers 1, 2 and 3, and the tests build their paths from those ids.
 * Get is the common fetch and fails the test on any status other than OK. Some tests change server
 * state (killing session 55, starting the agent, starting a job), so their later assertions depend
 * on the steps before them in the same test.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Melretro.Newsfeed.Shared.DataModel;
using Melretro.Newsfeed.Shared.Security;
using Xunit;

namespace Melretro.SQLdm.Mobile.Tests
{
    /// <summary>
    /// A monitored server's pages (W7-W12) as ann sees them, on the sample servers the platform-service
    /// replacement is given (servers.json): SQLPROD01 (critical, running agent), SQLDEV01 (stopped agent)
    /// and SQLCLU01\FIN (clustered).
    /// </summary>
    [Collection(WebHost.Collection)]
    public class AssetTests
    {
        /// <summary>
        /// Kept for the remoting service and for making extra users.
        /// </summary>
        private readonly WebHost host;
        /// <summary>
        /// Each test instance gets its own browser, and its cookie container holds the log-on made
        /// in the constructor, so every request through Get is made as that user.
        /// </summary>
        private readonly Browser ann = new Browser();
        /// <summary>
        /// Resolved once per instance: app is the application of the first asset returned, and
        /// prod, dev and cluster are the PulseId values of the assets numbered 1, 2 and 3.
        /// </summary>
        private readonly int app, prod, dev, cluster;

        public AssetTests(WebHost host)
        {
            this.host = host;
            // A successful log on answers with a redirect to the root. Checking Location here
            // stops the test at construction when log on fails, instead of letting it fail later
            // on some page.
            Assert.Equal("/", WebHost.Post(ann, "/Account/LogIn", ("Name", "ann@example.com"), ("Password", "secret1")).Location);
            var service = host.Service;
            var assets = service.GetApplicationAssets(service.GetUser<User>("ann@example.com").Id, null);
            app = assets[0].AppId;
            // Single throws when an asset number is missing or repeated, which fails construction
            // rather than running with a wrong id.
            prod = assets.Single(a => a.AppAssetId == 1).PulseId;
            dev = assets.Single(a => a.AppAssetId == 2).PulseId;
            cluster = assets.Single(a => a.AppAssetId == 3).PulseId;
        }

        /// <summary>
        /// Browser does not follow redirects, so a redirect to the log-on page also fails the OK
        /// check here instead of returning that page's body.
        /// </summary>
        private string Get(string path)
        {
            var page = WebHost.Get(ann, path);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            return page.Body;
        }

        [Fact]
        public void W7_MyServersAndAServersDashboard()
        {
            // The servers' statuses come from the web app's background poll of the platform.
            string grouped = null;
            // Polls up to 20 times until the grouped list shows a Critical heading. The sleep sits
            // in the loop's step part, so it runs 500 ms after every fetch, including the one that
            // succeeds.
            for (var tries = 0; tries < 20 && (grouped == null || !grouped.Contains("<h2>Critical</h2>")); tries++, Thread.Sleep(500))
                grouped = Get("/Directory/MyServers/0/True");
            // Checked again because the loop ends without failing when the tries run out.
            Assert.Contains("<h2>Critical</h2>", grouped);
            // In the grouped view the critical production server's entry comes before the
            // clustered server's.
            Assert.True(grouped.IndexOf("Production Orders") < grouped.IndexOf("Finance Cluster"));
            var search = Get("/Directory/MyServersAjax/0/False/Dev");
            Assert.Contains("Development", search);
            Assert.DoesNotContain("Production Orders", search);
            // A fresh user who follows only the production server must see it on this MyServers
            // view, and not the development server.
            var user = host.AddUser("secret5");
            host.Service.AddFollowing<Follower>(user.Id, prod, false);
            var browser = new Browser();
            WebHost.Post(browser, "/Account/LogIn", ("Name", user.Name), ("Password", "secret5"));
            var following = WebHost.Get(browser, "/Directory/MyServers/1/False").Body;
            Assert.Contains("Production Orders", following);
            Assert.DoesNotContain("Development", following);

            // The dashboard fragment names the server with its status and its host name.
            var dashboard = Get($"/Feed/AssetDashboardAjax/{app}/{prod}");
            Assert.Contains("Production Orders: Critical", dashboard);
            Assert.Contains("PRODHOST01", dashboard);
            var panel = Get($"/Feed/ChartPanelAjax/{app}/{prod}/CPU");
            // The panel embeds the sampling URL HTML-encoded, hence the &amp; between the two mt
            // parameters. The next request uses the decoded form.
            Assert.Contains($"/Asset/PanelSampling/{app}/{prod}/CPU/0?mt=26&amp;mt=0", panel);
            var samples = Get($"/Asset/PanelSampling/{app}/{prod}/CPU/0?mt=26&mt=0");
            Assert.Contains("\"legend\":\"SQL Server\"", samples);
            Assert.Contains("\"yAxisMax\":100", samples);
            Assert.Contains("<td>Orders</td>", Get($"/Asset/PanelDatabaseListAjax/{app}/{prod}/111"));
            Assert.Contains("SQL Used", Get($"/Asset/{app}/{prod}/ResourcesSummary/60"));
            Assert.StartsWith("Alerts are being refreshed.", Get($"/Feed/RefreshAlertsAjax/{app}/{prod}"));
        }

        [Fact]
        public void ResourcesShownAgainInAnotherGroupingKeepTheirBackLink()
        {
            // Takes the href of the first link inside a header element. Groups[1].Value is the
            // empty string when nothing matches, which the NotEqual below rules out.
            string Back(string page) => Regex.Match(page, "<header>\\s*<a href=\"([^\"]*)\"").Groups[1].Value;
            // Starts navigation at the home page so the summary page has somewhere to link back
            // to.
            Get("/");
            var back = Back(Get($"/Asset/{app}/{prod}/ResourcesSummary/60"));
            Assert.NotEqual("", back);
            // The resources page reached through its query-string route must link back to the same
            // page the summary did.
            Assert.Equal(back, Back(Get($"/Asset/Resources?appId={app}&assetId={prod}&grouping=ResourcesCPU&interval=60")));
        }

        [Fact]
        public void AChartPanelIsShownOnlyToWhoMaySeeTheServer()
        {
            // servers.json gives guest Disabled rights on SQLPROD01: the server is not theirs to see.
            var service = host.Service;
            // The password is encrypted under the service's public key before sign up, as AddUser
            // does.
            service.SignUpUser(new User { Name = "guest@example.com", ShortName = "guest" }, "guest", ClientEncryption.EncryptString(service.GetServicePublicKey(), "secret7"));
            var guest = new Browser();
            Assert.Equal("/", WebHost.Post(guest, "/Account/LogIn", ("Name", "guest@example.com"), ("Password", "secret7")).Location);

            // The guest's requests use WebHost.Get with the guest's browser, because Get always
            // uses ann's. A refusal is an empty body, not an error status.
            Assert.Contains($"/Asset/PanelSampling/{app}/{prod}/Network/", Get($"/Feed/ChartPanelAjax/{app}/{prod}/Network"));
            Assert.Equal("", WebHost.Get(guest, $"/Feed/ChartPanelAjax/{app}/{prod}/Network").Body);
            // The two groupings are asked in opposite orders, so the outcome cannot depend on
            // which user asked first.
            Assert.Equal("", WebHost.Get(guest, $"/Feed/ChartPanelAjax/{app}/{prod}/Disk").Body);
            Assert.Contains($"/Asset/PanelSampling/{app}/{prod}/Disk/", Get($"/Feed/ChartPanelAjax/{app}/{prod}/Disk"));
        }

        [Fact]
        public void ChartPanelsOfTwoServersAreNotMixedUp()
        {
            // Uses the query-string form of the chart panel route. Each server's panel must carry
            // its own server id in its sampling URL.
            Assert.Contains($"/Asset/PanelSampling/{app}/{prod}/Memory/", Get($"/Feed/ChartPanelAjax?appId={app}&assetId={prod}&grouping=Memory"));
            Assert.Contains($"/Asset/PanelSampling/{app}/{dev}/Memory/", Get($"/Feed/ChartPanelAjax?appId={app}&assetId={dev}&grouping=Memory"));
        }

        [Fact]
        public void W8_AlertsByCategoryAndStatusAndOneAlert()
        {
            var databases = Get($"/Asset/Alerts/{app}/{prod}/Databases");
            Assert.Contains("Log file is 85% full", databases);
            Assert.DoesNotContain("CPU usage is critical", databases);
            // The All category with a Critical status keeps the CPU alert and drops the
            // blocked-sessions alert.
            var critical = Get($"/Asset/Alerts/{app}/{prod}/All/Critical");
            Assert.Contains("CPU usage is critical", critical);
            Assert.DoesNotContain("Blocked sessions", critical);
            // Alert 1003 is expected to be the Orders log-file alert listed under Databases.
            Assert.Contains("The log file of Orders is 85% full.", Get($"/Asset/Alert/{app}/{prod}/1003"));
        }

        [Fact]
        public void W9_DatabasesListSearchAndOneDatabaseWithFilesAndAlerts()
        {
            var list = Get($"/Databases/{app}/{prod}/1");
            Assert.Contains("6 databases", list);
            Assert.Contains("20 GB 78%", list);
            // The search text cust finds Customers. >Orders< matches only an element whose whole
            // text is Orders.
            var search = Get($"/Databases/ListAjax/{app}/{prod}/1/cust");
            Assert.Contains("Customers", search);
            Assert.DoesNotContain(">Orders<", search);
            var orders = Get($"/Databases/Item/{app}/{prod}/0/Orders");
            Assert.Contains(@"D:\Data\Orders.mdf", orders);
            Assert.Contains("Log file is 85% full", orders);
            // A name with no database gives a message page, still with status OK.
            Assert.Contains("The database no longer exists.", Get($"/Databases/Item/{app}/{prod}/0/Gone"));
        }

        [Fact]
        public void W10_SessionsSummaryBlockingChainOneSessionAndKill()
        {
            Assert.Contains("<tr><th>Blocked sessions</th><td>2</td></tr>", Get($"/Sessions/{app}/{prod}/Details/Sessions/60"));
            var chain = Get($"/Sessions/List/{app}/{prod}/8/1");
            // The blocking chain lists sessions 52, 53 and 54 in that order and leaves out 55.
            Assert.True(chain.IndexOf(">52<") < chain.IndexOf(">53<") && chain.IndexOf(">53<") < chain.IndexOf(">54<"));
            Assert.DoesNotContain(">55<", chain);

            // The order matters here. The first kill removes 55, so the item page then reports it
            // gone and a second kill fails.
            Assert.Contains("Kill session", Get($"/Sessions/Item/{app}/{prod}/0/55"));
            Assert.Equal("Session 55 was killed successfully.", Get($"/Sessions/KillAjax/{app}/{prod}/55"));
            Assert.Contains("Session 55 no longer exists.", Get($"/Sessions/Item/{app}/{prod}/0/55"));
            Assert.StartsWith("Session 55 could not be killed", Get($"/Sessions/KillAjax/{app}/{prod}/55"));
            // An application id that is not the user's (app + 1000) is refused with a permission
            // message, still with status OK.
            Assert.Equal("You do not have permission to view this SQL Server.", Get($"/Sessions/KillAjax/{app + 1000}/{prod}/52"));
        }

        [Fact]
        public void W11_AgentStateAndCommandJobsFilterOneJobAndJobCommand()
        {
            // The development server's agent starts stopped. The start command changes the state
            // shown on the next fetch, and the agent stays running for the rest of the shared host
            // run.
            Assert.Contains("<strong>Stopped</strong>", Get($"/Services/Services/{app}/{dev}/Agent/All/All/1"));
            Assert.Equal("The Start command was successfully sent to the SQL Server Agent.", Get($"/Services/AgentCommandAjax/{app}/{dev}/on"));
            Assert.Contains("<strong>Running</strong>", Get($"/Services/Services/{app}/{dev}/Agent/All/All/1"));

            var failed = Get($"/Services/Services/{app}/{prod}/Agent/All/Failed/1");
            Assert.Contains("Nightly backup", failed);
            Assert.DoesNotContain("Rebuild indexes", failed);
            Assert.Contains("Rebuild indexes", Get($"/Services/FilterJobsAjax/{app}/{prod}/All/1/rebuild"));
            // A single job is addressed by its GUID.
            Assert.Contains(@"Backup device E:\Backup is full.", Get($"/Services/JobItem/{app}/{prod}/3f2b8a52-4c1e-4f7e-9a11-0d9f4b6c7a01"));
            // The job name goes in the path URL-encoded (%20 for the space) and the command in the
            // query string. Once started, the job appears under the Running filter.
            Assert.Equal("The job was successfully started.", Get($"/Services/AgentJobCommandAjax/{app}/{prod}/Rebuild%20indexes?command=start"));
            Assert.Contains("Rebuild indexes", Get($"/Services/Services/{app}/{prod}/Agent/All/Running/1"));
        }

        [Fact]
        public void AgentAndJobCommandsReportWhatCannotBeDone()
        {
            Assert.Equal("reboot is not a recognized agent command.", Get($"/Services/AgentCommandAjax/{app}/{prod}/reboot"));
            // The clustered server's agent page offers no agent command link.
            Assert.DoesNotContain("AgentCommandAjax", Get($"/Services/Services/{app}/{cluster}/Agent/All/All/1"));
            // Only the start of the refusal is fixed, and the reason after it is not asserted.
            Assert.StartsWith("The job could not be stopped. ", Get($"/Services/AgentJobCommandAjax/{app}/{prod}/Nightly%20backup?command=stop"));
        }

        [Fact]
        public void W12_RunQueryTemplatesAndAScriptInBatches()
        {
            Assert.Contains(">Server version</option>", Get("/RunQuery"));
            Assert.Contains("FROM sys.databases", Get($"/RunQuery/GetQueryTextAjax/{app}/1"));
            Assert.Contains("<option>Orders</option>", Get($"/RunQuery/GetDatabasesAjax/{app}/{prod}"));

            // Saving as a new template answers with option markup. The id is the value just before
            // the new option's data-app attribute: the text up to that marker is split on quotes
            // and the last piece is kept, e.g. '<option value="42' gives "42".
            var saved = WebHost.Post(ann, "/RunQuery/SaveQueryTemplateAsAjax", ("name", "Aa jobs"), ("query", "SELECT name FROM msdb.dbo.sysjobs")).Body;
            var id = saved.Substring(0, saved.IndexOf("\" data-app=\"" + app + "\" selected>Aa jobs<")).Split('"').Last();
            WebHost.Post(ann, $"/RunQuery/SaveQueryTemplateAjax/{app}/{id}", ("name", "Aa jobs"), ("query", "SELECT name, enabled FROM msdb.dbo.sysjobs"));
            Assert.Equal("SELECT name, enabled FROM msdb.dbo.sysjobs", Get($"/RunQuery/GetQueryTextAjax/{app}/{id}"));
            // The response to the delete is not checked, only its effect on the template list.
            Get($"/RunQuery/DeleteQueryTemplateAjax/{app}/{id}");
            Assert.DoesNotContain(">Aa jobs<", Get("/RunQuery"));

            // GO splits the text into two batches, giving two result sets. With RowCount 2 the
            // test expects session 52 to appear and 54 not to.
            var results = WebHost.Post(ann, "/RunQuery/Index", ("ApplicationId", app.ToString()), ("AssetId", prod.ToString()), ("DatabaseName", "Orders"), ("RowCount", "2"),
                ("QueryText", "SELECT session_id FROM sys.dm_exec_sessions WHERE database_name = 'Orders'\r\nGO\r\nSELECT @@SERVERNAME AS ServerName")).Body;
            Assert.Contains("2 result sets", results);
            Assert.Contains("<td>52</td>", results);
            Assert.DoesNotContain("<td>54</td>", results);
            // Result set 1 is the server-name batch, the second of the two.
            Assert.Contains("<td>SQLPROD01</td>", Get("/RunQuery/GetQueryResultSetAjax/1"));
        }

        [Fact]
        public void AScriptThatDoesNotParseRunsNothingButIsKept()
        {
            // Opens the Run Query page before posting the script.
            Get("/RunQuery");
            // The second batch has a syntax error, so no result sets are shown at all, not even
            // for the valid first batch. The text is still in the editor on the next visit.
            var results = WebHost.Post(ann, "/RunQuery/Index", ("ApplicationId", app.ToString()), ("AssetId", prod.ToString()), ("DatabaseName", "USE_DEFAULT"),
                ("QueryText", "SELECT 1\r\nGO\r\nSELEC name FROM sys.databases")).Body;
            Assert.Contains("Incorrect syntax", results);
            Assert.DoesNotContain("result sets", results);
            Assert.Contains("SELEC name FROM sys.databases</textarea>", Get("/RunQuery"));
        }
    }
}

/*
 * Exercises the dashboard endpoints of one service instance over HTTP, with a single fixture
 * shared by every test in the class. DashboardFixture creates a machine account and starts a host
 * with security on and that account as initial user. It offers Rest calls signed in with the
 * account, and NewView, which inserts a view and two columns straight into the database. The tests
 * add widgets to product 1, lay them out in views, reset views, and check what the service stores
 * and returns, sometimes reading or altering the database directly. The database lives as long as
 * the class, so tests that need a view make their own and tell their widgets apart by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Melretro.CoreServices.Common.Rest;
using Newtonsoft.Json;
using PluginCommon;
using Xunit;

namespace Melretro.CoreServices.Tests
{
    /// <summary>
    /// One Core Services (security on) for DashboardTests, with a machine account as its dashboard administrator
    /// (permissions on the core product, id 1, only).
    /// </summary>
    public sealed class DashboardFixture : IDisposable
    {
        const string Account = "melretroh14", Password = "Dashb0ard-h14";
        static readonly string User = Environment.UserDomainName + "\\" + Account;
        /// <summary>
        /// The same user and password as an Authorization header value, for raw
        /// CoreServicesHost.Send calls; Rest passes the pair to the RestClient instead.
        /// </summary>
        public readonly string Basic = "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(User + ":" + Password));
        public readonly CoreServicesHost Service;

        public DashboardFixture()
        {
            LocalAccount.Add(Account, Password);
            // The account exists before the service starts, since InitialUsers names it.
            Service = new CoreServicesHost(15392, "melretro_h14_dashboard", new Dictionary<string, string> { { "EnableSecurity", "True" }, { "InitialUsers", User } });
        }

        /// <summary>A dashboard call as 003's RestClient makes it; the reply's body.</summary>
        public string Rest(HttpVerb verb, string path, object body = null)
        {
            // An empty string means no body; any body is sent as JSON.
            var client = new RestClient(Service.BaseUrl + "/Dashboard" + path, verb, body == null ? "" : JsonConvert.SerializeObject(body));
            client.SetAuthenticationHeader(User, Password);
            return client.MakeRequest();
        }

        public T Rest<T>(HttpVerb verb, string path, object body = null)
        {
            return JsonConvert.DeserializeObject<T>(Rest(verb, path, body));
        }

        /// <summary>A view of its own (the schema holds one, "Dashboard") with two columns: its id and theirs.</summary>
        public int[] NewView()
        {
            // Both inserts bypass the API. The result is the view id followed by the column ids
            // that RETURNING gives back, so view[1] and view[2] are this view's two columns.
            int view = Service.Sql("INSERT INTO views (name) VALUES ('h14') RETURNING id")[0];
            return new[] { view }.Concat(Service.Sql("INSERT INTO view_columns (view_id, column_number) VALUES (@p0, 1), (@p0, 2) RETURNING id", view)).ToArray();
        }

        public void Dispose()
        {
            // The service is stopped before the account is removed.
            Service.Dispose();
            LocalAccount.Remove(Account);
        }
    }

    /// <summary>C8 dashboard and widgets over HTTP, and the rules they rest on.</summary>
    public class DashboardTests : IClassFixture<DashboardFixture>
    {
        readonly DashboardFixture fixture;

        public DashboardTests(DashboardFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Name, settings and data URI joined by single spaces, with a null part leaving an empty
        /// slot: a widget with only a name shows as its name followed by two spaces.
        /// </summary>
        static string Show(DashboardWidget w)
        {
            return w.Name + " " + w.Settings + " " + w.DataURI;
        }

        [Fact]
        public void AViewRoundTripsAndAProductReconfiguresItsWidget()
        {
            int[] view = fixture.NewView();
            // cpu gets a data URI, settings and default column 1; disk gets only a name.
            var added = fixture.Rest<DashboardWidgets>(HttpVerb.POST, "/Products/1/Widgets", new Widgets
                { new Widget { Name = "cpu", DataURI = "/cpu", Settings = "5s", DefaultColumn = 1 }, new Widget { Name = "disk" } });
            int cpu = added.Single(w => w.Name == "cpu").Id, disk = added.Single(w => w.Name == "disk").Id;

            // The layout puts disk, then cpu, in the second column and leaves the first empty.
            // Each widget carries settings of its own within this view.
            fixture.Rest(HttpVerb.PUT, "/Views/" + view[0], new Columns {
                new Column { Id = view[2], Widgets = { new DashboardWidget { Id = disk, Settings = "big" }, new DashboardWidget { Id = cpu, Settings = "5s" } } },
                new Column { Id = view[1] } });
            var widget = fixture.Rest<Widget>(HttpVerb.PUT, "/Products/1/Widgets/" + cpu, new UpdateWidget { DataURI = "/cpu/v2", Settings = "10s" });
            // Fields left out of UpdateWidget keep their values: the name and default column come
            // back unchanged.
            Assert.Equal("cpu 10s /cpu/v2 1", widget.Name + " " + widget.Settings + " " + widget.DataURI + " " + widget.DefaultColumn);

            var shown = fixture.Rest<View>(HttpVerb.GET, "/Views/" + view[0]);
            // Columns come back in order, so index 0 is the empty first column. In the second,
            // disk keeps its view setting "big" while cpu shows the product's new settings.
            Assert.Empty(shown.Columns[0].Widgets);
            Assert.Equal(new[] { "disk big ", "cpu 10s /cpu/v2" }, shown.Columns[1].Widgets.Select(Show));
            Assert.Equal("cpu 10s /cpu/v2", Show(fixture.Rest<DashboardWidget>(HttpVerb.GET, "/Widgets/" + cpu)));
        }

        [Fact]
        public void AWidgetIsReconfiguredOnlyThroughItsOwnProduct()
        {
            // A second product, inserted straight into the database; the widget belongs to product
            // 1.
            int other = fixture.Service.Sql("INSERT INTO products (name, version, instance_name) VALUES ('other', '1', 'a') RETURNING id")[0];
            int id = fixture.Rest<DashboardWidgets>(HttpVerb.POST, "/Products/1/Widgets", new Widgets { new Widget { Name = "mem", DataURI = "/mem" } }).Single(w => w.Name == "mem").Id;

            // Reconfiguring through another product, by its id or by a non-numeric segment,
            // answers the JSON literal null, and the GET below shows the name was not changed.
            Assert.Equal("null", fixture.Rest(HttpVerb.PUT, "/Products/" + other + "/Widgets/" + id, new UpdateWidget { Name = "stolen" }));
            Assert.Equal("null", fixture.Rest(HttpVerb.PUT, "/Products/core/Widgets/" + id, new UpdateWidget { Name = "stolen" }));
            fixture.Rest(HttpVerb.PUT, "/Products/1/Widgets/" + id, new UpdateWidget { Settings = "1s" });
            Assert.Equal("mem 1s /mem", Show(fixture.Rest<DashboardWidget>(HttpVerb.GET, "/Widgets/" + id)));
        }

        [Fact]
        public void ResetLaysTheViewOutByDefaultColumnsAndTheViewShowsOnlyTheUsersProducts()
        {
            int[] view = fixture.NewView();
            // The hidden product's widget is added through the API by the fixture account, yet the
            // view never shows it.
            int other = fixture.Service.Sql("INSERT INTO products (name, version, instance_name) VALUES ('hidden', '1', 'a') RETURNING id")[0];
            fixture.Rest(HttpVerb.POST, "/Products/" + other + "/Widgets", new Widgets { new Widget { Name = "secret", DefaultColumn = 1 } });
            var added = fixture.Rest<DashboardWidgets>(HttpVerb.POST, "/Products/1/Widgets", new Widgets {
                new Widget { Name = "net", DefaultColumn = 1 }, new Widget { Name = "io", DefaultColumn = 7 }, new Widget { Name = "spare" } });
            // Before the reset, io sits in the first column with settings "moved", away from its
            // default column 7.
            fixture.Rest(HttpVerb.PUT, "/Views/" + view[0], new Columns {
                new Column { Id = view[1], Widgets = { new DashboardWidget { Id = added.Single(w => w.Name == "io").Id, Settings = "moved" } } } });

            // The reset puts net (default 1) in the first column and io (default 7) in the second
            // and last column of this view, both without settings.
            var reset = fixture.Rest<View>(HttpVerb.GET, "/Views/ResetToDefault/" + view[0]);
            // Only this test's product-1 widgets are compared per column, since the reset also
            // places product-1 widgets that other tests added with a default column.
            Func<View, string[][]> mine = v => v.Columns.Select(c => c.Widgets.Where(w => w.ProductId == 1 && added.Any(a => a.Id == w.Id)).Select(Show).ToArray()).ToArray();
            Assert.Equal(new[] { new[] { "net  " }, new[] { "io  " } }, mine(reset));
            // The reset stores the hidden product's widget in the first column, even though the
            // view leaves it out.
            Assert.Equal(new[] { 1 }, fixture.Service.Sql("SELECT count(*) FROM column_widgets c JOIN widgets w ON w.id = c.widget_id WHERE w.name = 'secret' AND c.column_id = @p0", view[1]));
            var shown = fixture.Rest<View>(HttpVerb.GET, "/Views/" + view[0]);
            Assert.Equal(mine(reset), mine(shown));
            Assert.DoesNotContain(shown.Columns.SelectMany(c => c.Widgets), w => w.ProductId != 1);
            // Of this test's widgets, only spare, which has no default column, is listed for the
            // view after the reset.
            Assert.Equal(new[] { "spare" }, fixture.Rest<DashboardWidgets>(HttpVerb.GET, "/Widgets?View=" + view[0]).Where(w => added.Any(a => a.Id == w.Id)).Select(w => w.Name));
        }

        [Fact]
        public void AFailedLayoutUpdateKeepsThePreviousLayout()
        {
            int[] view = fixture.NewView();
            int id = fixture.Rest<DashboardWidgets>(HttpVerb.POST, "/Products/1/Widgets", new Widgets { new Widget { Name = "log", DefaultColumn = 2 } }).Single(w => w.Name == "log").Id;
            string before = fixture.Rest(HttpVerb.GET, "/Views/" + view[0]);

            // Column id -1 matches no column of the view, so the whole update fails, and the
            // layout read back as raw JSON is what it was before.
            Assert.Throws<WebException>(() => fixture.Rest(HttpVerb.PUT, "/Views/" + view[0], new Columns {
                new Column { Id = view[1], Widgets = { new DashboardWidget { Id = id } } }, new Column { Id = -1 } }));
            Assert.Equal(before, fixture.Rest(HttpVerb.GET, "/Views/" + view[0]));
            // A view named in the path instead of given by id is answered with 400, though the
            // schema holds a view called Dashboard.
            Assert.Equal(HttpStatusCode.BadRequest, fixture.Service.Send("GET", "/Dashboard/Views/Dashboard", null, fixture.Basic).Status);
        }

        [Fact]
        public void ALayoutUpdateTheRepositoryRefusesFailsAndTheServiceGoesOn()
        {
            int[] view = fixture.NewView();
            // A statement-level trigger that raises on every insert, update or delete of
            // column_widgets, so the service's layout write fails inside the repository. It is
            // dropped in finally so that later tests can still write layouts.
            fixture.Service.Sql("CREATE FUNCTION h16_refuse() RETURNS trigger LANGUAGE plpgsql AS $$BEGIN RAISE EXCEPTION 'refused'; END$$; " +
                        "CREATE TRIGGER h16_refuse BEFORE INSERT OR UPDATE OR DELETE ON column_widgets EXECUTE FUNCTION h16_refuse()");
            try
            {
                // Raw Send is used because a failure status comes back here as a reply, not as an
                // exception.
                var reply = fixture.Service.Send("PUT", "/Dashboard/Views/" + view[0], "[{\"Id\":" + view[1] + "}]", fixture.Basic);
                Assert.NotEqual(HttpStatusCode.OK, reply.Status);
            }
            finally
            {
                fixture.Service.Sql("DROP TRIGGER h16_refuse ON column_widgets; DROP FUNCTION h16_refuse()");
            }
            // Once the trigger is gone, a GET on the same view still succeeds, so the service kept
            // running.
            Assert.Equal(HttpStatusCode.OK, fixture.Service.Send("GET", "/Dashboard/Views/" + view[0], null, fixture.Basic).Status);
        }

        [Fact]
        public void VisibilityAndTabOrderAreKeptAndABodilessResetClearsTheTabOrder()
        {
            // Visibility is sent as the bare JSON number 3 and read back as the raw text 3.
            fixture.Rest(HttpVerb.PUT, "/Views/DbaDashboardVisibility", 3);
            Assert.Equal("3", fixture.Rest(HttpVerb.GET, "/Views/DbaDashboardVisibility"));

            fixture.Rest(HttpVerb.PUT, "/TabOrder", new Dictionary<string, string> { { "a", "1" } }.ToList());
            fixture.Rest(HttpVerb.PUT, "/TabOrder", new Dictionary<string, string> { { "b", "2" }, { "c", "1" } }.ToList());
            // The second PUT replaces the whole tab order: a is gone, leaving b then c, by name.
            Assert.Equal(new[] { 2, 1 }, fixture.Service.Sql("SELECT value::int FROM tab_order ORDER BY name"));
            // The reset takes no body; it empties tab_order and leaves the visibility value as it
            // was.
            fixture.Rest(HttpVerb.PUT, "/TabOrder/Reset");
            Assert.Empty(fixture.Service.Sql("SELECT 1 FROM tab_order"));
            Assert.Equal("3", fixture.Rest(HttpVerb.GET, "/Views/DbaDashboardVisibility"));
        }
    }
}

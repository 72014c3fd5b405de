/*
 * Tests product registration, instances, tags, alerts and product add-ins end to end against one
 * shared service. ProductsFixture creates a machine account that is both dashboard administrator
 * and the connection account that products register with, and starts a host with security on. It
 * builds upload zips by compiling a small add-in from source against the assemblies copied into
 * the host's folder and packing it with a one-byte jar. ProductsTests signs every call in as that
 * account unless told not to, uploads zips as multipart forms to register or upgrade products, and
 * reaches each registered product's add-in through the service's address. The add-in's replies
 * give its version, alert and widget counts and how many of its instances run, so tests can tell
 * which build answered.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Melretro.CoreServices.Common.Rest;
using Microsoft.CSharp;
using Newtonsoft.Json;
using Npgsql;
using PluginCommon;
using Xunit;

namespace Melretro.CoreServices.Tests
{
    /// <summary>
    /// One Core Services (security on) for ProductsTests, a machine account that is both its dashboard
    /// administrator and the products' connection account, and product uploads: a zip holding a tiny add-in
    /// compiled here against the service's own add-in contract (PluginHVA).
    /// </summary>
    public sealed class ProductsFixture : IDisposable
    {
        public const string Account = "melretroh13", Password = "Pr0ducts-h13";
        public static readonly string User = Environment.UserDomainName + "\\" + Account;
        public static readonly string Basic = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(User + ":" + Password));
        public readonly CoreServicesHost Service;
        /// <summary>
        /// A work folder of its own holds the compiled add-in DLLs; Dispose deletes it.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "melretro_h13_addins_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Answers a call to its REST address through the host's callbacks: raises an alert, counts alerts, widgets and its
        /// own running objects; at ".../sync/" it synchronizes its alerts instead. An unauthenticated caller's call is
        /// refused, though the add-in passes it on to the host's AddWidgets.
        /// </summary>
        const string AddInSource = @"
using System; using System.Collections.Generic; using System.IO; using System.Net; using PluginCommon;
[System.AddIn.AddIn(""PRODUCT"", Version = ""VERSION"")]
public class TestAddIn : PluginHVA.IPlugin, IDisposable
{
    readonly Dictionary<string, HttpListener> listeners = new Dictionary<string, HttpListener>();
    static int running;
    PluginHVA.PipelineSegments.HostObject Host;
    public TestAddIn() { running++; }
    public void Initialize(PluginHVA.PipelineSegments.HostObject host) { Host = host; }
    public void StartREST(string productId, string url)
    {
        StopREST(productId);
        var listener = new HttpListener();
        listener.Prefixes.Add(new UriBuilder(url) { Host = ""*"" }.ToString().TrimEnd('/') + ""/"");
        listener.Start();
        listeners[productId] = listener;
        listener.BeginGetContext(Serve, Tuple.Create(listener, productId));
    }
    public void StopREST(string productId) { HttpListener listener; if (listeners.TryGetValue(productId, out listener)) { listener.Close(); listeners.Remove(productId); } }
    public void Dispose() { running--; foreach (var productId in new List<string>(listeners.Keys)) StopREST(productId); }
    void Serve(IAsyncResult result)
    {
        var state = (Tuple<HttpListener, string>)result.AsyncState;
        HttpListenerContext context;
        try { context = state.Item1.EndGetContext(result); } catch (Exception) { return; }
        state.Item1.BeginGetContext(Serve, state);
        int id = int.Parse(state.Item2);
        var principal = Host.GetPrincipal(context.Request.Headers[""Authorization""] ?? """");
        string reply = ""refused"";
        if (principal == null)
            Host.AddWidgets(state.Item2, new Widgets { new Widget { Name = ""anonymous"" } }, principal);
        else if (context.Request.Url.AbsolutePath.EndsWith(""/sync/""))
        {
            reply = ""synchronized"";
            try { Host.SynchronizeAlerts(state.Item2, new Alerts { new Alert { InstanceName = ""addin"", Summary = ""unstorable"" } }, principal); }
            catch (Exception) { reply = ""not synchronized""; }
        }
        else
        {
            Host.CreateAlerts(state.Item2, new Alerts { new Alert { ProductId = id, InstanceName = ""addin"", Summary = ""raised by VERSION"" } }, principal);
            reply = ""VERSION: "" + Host.GetFilteredAlerts(id, ""addin"", principal).Count + "" alerts, "" + Host.GetWidgets(principal).Count + "" widgets, "" + running + "" running"";
        }
        using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write(reply);
    }
}";

        public ProductsFixture()
        {
            // The account comes first, then the work folder, then the service, which names the
            // account in InitialUsers.
            LocalAccount.Add(Account, Password);
            Directory.CreateDirectory(work);
            Service = new CoreServicesHost(15380, "melretro_h13_products", new Dictionary<string, string> { { "EnableSecurity", "True" }, { "InitialUsers", User } });
        }

        /// <summary>A product upload: "&lt;product&gt;-&lt;version&gt;/AddIns/&lt;product&gt;-&lt;version&gt;/" holds its add-in, ".../Jars" its jar.</summary>
        public byte[] Zip(string product, string version)
        {
            // The DLL name joins product and version without a separator, while the folders use a
            // hyphen: UpProduct and 2.0 give UpProduct2.0.dll inside UpProduct-2.0.
            string name = product + version;
            // Compiles against the service's executable and libraries as copied to the host
            // folder, so the add-in is built on the same contract the running service loads.
            var options = new CompilerParameters(new[] { "System.dll", Path.Combine(Service.Dir, "Melretro.CoreServices.exe"),
                Path.Combine(Service.Dir, "System.AddIn.dll"), Path.Combine(Service.Dir, "Melretro.CoreServices.Common.dll") }, Path.Combine(work, name + ".dll"));
            // PRODUCT and VERSION are replaced as plain text, which sets the add-in attribute's
            // name and version and the version the add-in writes into its replies and alert
            // summaries.
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, AddInSource.Replace("PRODUCT", product).Replace("VERSION", version));
            // A compile error fails the test with the compiler's messages.
            Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Errors.Cast<CompilerError>()));
            string folder = product + "-" + version;
            using (var memory = new MemoryStream())
            {
                // The archive is disposed before ToArray so its central directory is written to
                // the stream; read any earlier, the bytes would not form a complete zip.
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create))
                {
                    // Two entries: a one-byte jar under Jars, and the add-in DLL under AddIns in a
                    // folder named product-version.
                    foreach (var entry in new[] { Tuple.Create(folder + "/Jars/" + product + ".jar", new byte[] { 1 }),
                                                  Tuple.Create(folder + "/AddIns/" + folder + "/" + name + ".dll", File.ReadAllBytes(options.OutputAssembly)) })
                        using (var stream = zip.CreateEntry(entry.Item1).Open())
                            stream.Write(entry.Item2, 0, entry.Item2.Length);
                }
                return memory.ToArray();
            }
        }

        public void Dispose()
        {
            Service.Dispose();
            LocalAccount.Remove(Account);
            // An IOException while deleting the work folder is ignored.
            try { Directory.Delete(work, true); } catch (IOException) { }
        }
    }

    /// <summary>C5 products, C6 instances and tags, C7 alerts and C10 product add-ins over HTTP, and the rules they rest on.</summary>
    public class ProductsTests : IClassFixture<ProductsFixture>
    {
        readonly ProductsFixture fixture;
        readonly CoreServicesHost service;

        public ProductsTests(ProductsFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Service;
        }

        (HttpStatusCode Status, string Body) Send(string method, string path, string body = null, bool signedIn = true) =>
            service.Send(method, path, body, signedIn ? ProductsFixture.Basic : null);

        /// <summary>
        /// Signed in; any status other than 200 fails the call before the JSON is read.
        /// </summary>
        T Get<T>(string path) => JsonConvert.DeserializeObject<T>(service.Get(path, ProductsFixture.Basic));

        /// <summary>Posts a multipart upload with 003's RestClient, as products register themselves.</summary>
        (HttpStatusCode Status, string Body) Upload(string path, string product, string version, Dictionary<string, object> fields, string file = null)
        {
            // These fields are always set here, overwriting any the caller passed under the same
            // keys. The file is named product-version.zip unless file gives another name.
            fields["name"] = product;
            fields["shortname"] = product;
            fields["version"] = version;
            fields["jarfile"] = product + ".jar";
            fields["description"] = fields["defaultpage"] = fields["restfile"] = "";
            fields["product"] = new RestClient.FileParameter(fixture.Zip(product, version), file ?? product + "-" + version + ".zip", "application/zip");
            HttpWebResponse response;
            try
            {
                // Error replies arrive as a WebException with a response and are read like
                // successes; other failures still throw.
                response = RestClient.MultipartFormDataPost(service.BaseUrl + path, "ProductsTests", fields, ProductsFixture.User, ProductsFixture.Password);
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return (response.StatusCode, reader.ReadToEnd());
        }

        (HttpStatusCode Status, string Body) Register(string product, string instance, string password = ProductsFixture.Password) =>
            Upload("/RegisterProduct", product, "1.0", new Dictionary<string, object> {
                { "instancename", instance }, { "registeringuser", "tests" }, { "location", "lab" }, { "connectionuser", ProductsFixture.User },
                { "connectionpassword", password }, { "status", "Running" }, { "resturl", product + "/" + instance }, { "weburl", "" } });

        Product Registered(string product, string instance)
        {
            var reply = Register(product, instance);
            // Registration must answer 200; its body is then the registered product as JSON.
            Assert.True(reply.Status == HttpStatusCode.OK, reply.Body);
            return JsonConvert.DeserializeObject<Product>(reply.Body);
        }

        /// <summary>What a product's add-in answers at its REST address (the service's own reply once it is stopped).</summary>
        string AddIn(string path, bool signedIn = true) => Send("GET", "/" + path + "/", null, signedIn).Body;

        /// <summary>A product update as the dashboard sends it: with the connection account, a null password keeping the stored one.</summary>
        static string Update(string password, string location) =>
            JsonConvert.SerializeObject(new UpdateProduct { ConnectionUser = ProductsFixture.User, ConnectionPassword = password, Location = location });

        /// <summary>
        /// The core product is found by name among the products listed with loadable=false, each
        /// time the property is read.
        /// </summary>
        int CoreProductId => Get<Products>("/Products?loadable=false").Single(p => p.Name == "MelretroCWF").Id;

        [Fact]
        public void C5_AProductIsRegisteredFromAnUploadQueriedUpdatedAndUnregistered()
        {
            var product = Registered("C5Product", "c5");
            // Another instance name for the same product and version is available, while the
            // registered one is refused with 400.
            Assert.Equal(HttpStatusCode.OK, Send("GET", "/Products/IsAvailable?productname=C5Product&instancename=other&version=1.0").Status);
            Assert.Equal(HttpStatusCode.BadRequest, Send("GET", "/Products/IsAvailable?productname=C5Product&instancename=c5&version=1.0").Status);
            Assert.Contains(Get<Products>("/Products?loadable=true&shortname=C5Product"), p => p.Id == product.Id);
            Assert.Equal(product.Id, Get<Products>("/Products/C5Product?version=1.0&instancename=c5").Single().Id);
            Assert.Equal("c5", Get<Product>("/Products/C5Product/version/1.0/Instances/c5").InstanceName);

            var credentials = Get<ConnectionCredentials>("/Products/" + product.Id + "/ConnectionCredentials");
            // The stored user name comes back lowercased, and the password as it was given.
            Assert.Equal((ProductsFixture.User.ToLower(), ProductsFixture.Password), (credentials.UserName, credentials.Password));
            // A null password keeps the stored one; only the location changes.
            var updated = Send("PUT", "/Products/" + product.Id, Update(null, "rack 2"));
            Assert.Equal("rack 2", JsonConvert.DeserializeObject<Product>(updated.Body).Location);

            Assert.Equal(HttpStatusCode.OK, Send("DELETE", "/Products/" + product.Id).Status);
            // Once unregistered, the product no longer appears for its name and version.
            Assert.Empty(Get<Products>("/Products/C5Product?version=1.0"));
        }

        [Fact]
        public void C6_InstancesAreCreatedRegisteredFilteredAndDeletedAndTagsManaged()
        {
            // Two instances in one POST; only the first has an owner and a tag.
            var created = JsonConvert.DeserializeObject<CreateInstanceResults>(Send("POST", "/Instances",
                "[{\"Name\":\"c6-srv1\",\"Owner\":\"dba\",\"Tags\":[\"c6-prod\"]},{\"Name\":\"c6-srv2\"}]").Body);
            Assert.Equal(new[] { "created", "created" }, created.Select(r => r.Action));
            int managed = created[0].Instance.Id, unmanaged = created[1].Instance.Id;
            // Registering the first with the core product makes it managed. Deleting a managed
            // instance is then refused with 400, while the unmanaged one is deleted.
            var registered = Send("POST", "/Products/" + CoreProductId + "/RegisterInstances", "[" + managed + "]");
            Assert.Contains(JsonConvert.DeserializeObject<ProductInstances>(registered.Body), i => i.Id == managed && i.IsManaged);

            Assert.Equal(HttpStatusCode.BadRequest, Send("DELETE", "/Instances/" + managed).Status);
            Assert.Equal(HttpStatusCode.OK, Send("DELETE", "/Instances/" + unmanaged).Status);
            // The name filter is a wildcard matched regardless of case, so C6-* finds c6-srv1;
            // nothing unmanaged is left once c6-srv2 is gone.
            Assert.Equal(new[] { "c6-srv1" }, Get<ProductInstances>("/Instances?name=C6-*&managed=true").Select(i => i.Name));
            Assert.Empty(Get<ProductInstances>("/Instances?name=c6-*&managed=false"));

            // Two tags are added, one is renamed and one is deleted through PUT with
            // method=delete; c6-prod came from the instance created above.
            Send("POST", "/Tags", "[\"c6-test\",\"c6-old\"]");
            Send("PUT", "/Tags/c6-test?newname=c6-qa");
            Send("PUT", "/Tags?method=delete", "[\"c6-old\"]");
            Assert.Equal(new[] { "c6-prod", "c6-qa" }, Get<Tags>("/Tags").Where(t => t.StartsWith("c6-")));
        }

        [Fact]
        public void C7_AlertsAreCreatedListedAndFilteredByProductAndInstance()
        {
            int core = CoreProductId;
            // The first alert has severity 2; the second has none.
            Send("POST", "/Alerts", "[{\"ProductId\":" + core + ",\"InstanceName\":\"c7-a\",\"Summary\":\"disk\",\"Severity\":2}," +
                                    "{\"ProductId\":" + core + ",\"InstanceName\":\"c7-b\",\"Summary\":\"cpu\"}]");
            Assert.Contains(Get<Alerts>("/Alerts/all"), a => a.InstanceName == "c7-b" && a.Summary == "cpu");
            // Instance matching ignores case: C7-A finds the alert stored as c7-a.
            Assert.Equal(new[] { "disk" }, Get<Alerts>("/Alerts?productId=" + core + "&instance=C7-A").Select(a => a.Summary));
            Assert.Equal(new[] { "cpu" }, Get<Alerts>("/Alerts?instance=c7-b").Select(a => a.Summary)); // no product: all products
            // An unknown product id gives an empty list, not an error status.
            Assert.Empty(Get<Alerts>("/Alerts?productId=" + (core + 1000) + "&instance=c7-a"));
        }

        [Fact]
        public void C10_ARegisteredProductsAddInServesItsRestThroughTheHostUntilUnregistered()
        {
            var product = Registered("C10Product", "c10");
            // Without credentials the add-in replies refused.
            Assert.Equal("refused", AddIn("C10Product/c10", false));
            // Signed in, the add-in raises one alert through the host, then finds exactly that one
            // for its product and instance, so the reply starts with its version and "1 alerts".
            Assert.StartsWith("1.0: 1 alerts, ", AddIn("C10Product/c10"));
            Assert.Contains(Get<Alerts>("/Alerts?productId=" + product.Id), a => a.Summary == "raised by 1.0");

            Send("DELETE", "/Products/" + product.Id);
            // Once the product is unregistered, the address no longer reaches the add-in, so no
            // alert count comes back.
            Assert.DoesNotContain("alerts", AddIn("C10Product/c10"));
        }

        [Fact]
        public void AnAddInsUnauthenticatedCallerAddsNoWidgets()
        {
            var product = Registered("AnonProduct", "anon");
            // The add-in passes a widget with a null principal to the host, yet the product's
            // widget list stays an empty JSON array.
            Assert.Equal("refused", AddIn("AnonProduct/anon", false));
            Assert.Equal("[]", service.Get("/Dashboard/Products/" + product.Id + "/Widgets", ProductsFixture.Basic));
        }

        [Fact]
        public void EachProductsAddInRunsOnceWhicheverWasRegisteredFirst()
        {
            var first = Registered("OnceA", "once-a");
            Registered("OnceB", "once-b");
            // Each product's add-in is compiled into an assembly of its own, with its own static
            // count, so "1 running" means a single live instance of that product's add-in.
            Assert.EndsWith(" 1 running", AddIn("OnceA/once-a"));
            Assert.EndsWith(" 1 running", AddIn("OnceB/once-b"));

            // Unregistering OnceA and registering it again must still leave exactly one instance
            // of each add-in.
            Send("DELETE", "/Products/" + first.Id);
            Registered("OnceA", "once-a");
            Assert.EndsWith(" 1 running", AddIn("OnceA/once-a"));
            Assert.EndsWith(" 1 running", AddIn("OnceB/once-b"));
        }

        [Fact]
        public void AnAlertSynchronizationThatCantBeStoredIsReportedToTheAddIn()
        {
            Registered("SyncProduct", "sync");
            // The row trigger fires only for alerts whose summary is unstorable, the summary the
            // add-in sends at its sync address, so alerts inserted meanwhile are unaffected. It is
            // removed in finally.
            service.Sql("CREATE FUNCTION h16_refuse() RETURNS trigger LANGUAGE plpgsql AS $$BEGIN RAISE EXCEPTION 'refused'; END$$; " +
                "CREATE TRIGGER h16_refuse BEFORE INSERT ON alerts FOR EACH ROW WHEN (NEW.summary = 'unstorable') EXECUTE FUNCTION h16_refuse()");
            try
            {
                // AddIn appends a slash, so the path ends in /sync/; the add-in takes its
                // synchronize branch and reports the exception it got back from the host.
                Assert.Equal("not synchronized", AddIn("SyncProduct/sync/sync"));
            }
            finally
            {
                service.Sql("DROP TRIGGER h16_refuse ON alerts; DROP FUNCTION h16_refuse()");
            }
        }

        [Fact]
        public void AnUpgradeWhoseUploadHoldsNoFolderOfItsNameFailsAndKeepsTheProduct()
        {
            var product = Registered("KeptProduct", "kept");
            // Saved under another name than the folder it holds, as a second download is.
            var upgraded = Upload("/Upgrade/" + product.Id, "KeptProduct", "2.0", new Dictionary<string, object>(), "KeptProduct-2.0-copy.zip");
            // The upgrade fails with 500, and the product keeps its 1.0 instance and its 1.0
            // add-in still answers.
            Assert.Equal(HttpStatusCode.InternalServerError, upgraded.Status);
            Assert.Equal(new[] { "kept" }, Get<Products>("/Products/KeptProduct?version=1.0").Select(p => p.InstanceName));
            Assert.StartsWith("1.0:", AddIn("KeptProduct/kept"));
        }

        [Fact]
        public void AnUpgradeMovesEveryInstanceOfTheVersionToTheNewBuildWhoseAddInThenServesThem()
        {
            var a = Registered("UpProduct", "up-a");
            Registered("UpProduct", "up-b");
            Assert.StartsWith("1.0:", AddIn("UpProduct/up-b"));

            // Upgrading through one instance's id moves both instances of the version to 2.0, and
            // the 2.0 add-in then answers for each.
            var upgraded = Upload("/Upgrade/" + a.Id, "UpProduct", "2.0", new Dictionary<string, object>());
            Assert.Equal("2.0", JsonConvert.DeserializeObject<Product>(upgraded.Body).Version);
            Assert.Equal(new[] { "up-a", "up-b" }, Get<Products>("/Products/UpProduct?version=2.0").Select(p => p.InstanceName));
            Assert.StartsWith("2.0:", AddIn("UpProduct/up-a"));
            Assert.StartsWith("2.0:", AddIn("UpProduct/up-b"));

            // An unknown product id is reported in the body.
            Assert.Contains("Invalid Product Id", Upload("/Upgrade/99999", "UpProduct", "2.0", new Dictionary<string, object>()).Body);
        }

        [Fact]
        public void RegistrationAndUpdateRefuseATakenOrInvalidInstanceNameAndWrongConnectionCredentials()
        {
            var product = Registered("RuleProduct", "taken");
            // The expected text is matched exactly as the service returns it.
            Assert.Contains("has already  been registered", Register("RuleProduct", "taken").Body);
            Assert.Contains("Invalid Instance Name", Register("RuleProduct", "bad name!").Body);
            Assert.Contains("Invalid Connection Credentials", Register("RuleProduct", "free", "wrong").Body);
            // None of the refused registrations created an instance.
            Assert.Equal(new[] { "taken" }, Get<Products>("/Products/RuleProduct?version=1.0").Select(p => p.InstanceName));

            // An update with a wrong password is refused too.
            Assert.Contains("Invalid Connection Credentials", Send("PUT", "/Products/" + product.Id, Update("wrong", null)).Body);
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Password=postgres;Pooling=false;Database=" + service.Database))
            {
                db.Open();
                // Read straight from the products table: the stored password differs from the
                // plain one, while the API below still returns the plain password.
                var stored = (string)new NpgsqlCommand("SELECT connection_password FROM products WHERE id = @id", db) { Parameters = { new NpgsqlParameter("id", product.Id) } }.ExecuteScalar();
                Assert.NotEqual(ProductsFixture.Password, stored);
            }
            Assert.Equal(ProductsFixture.Password, Get<ConnectionCredentials>("/Products/" + product.Id + "/ConnectionCredentials").Password);
        }
    }
}

/*
 * Runs the Core Services host with security on and checks its authentication, authorization, user,
 * role, permission and invitation endpoints over HTTP. SecuredService is one xUnit class fixture
 * shared by every test in SecurityAndUsersTests. It creates the local accounts, starts the host,
 * and seeds an administrator, a "viewer" role and a plain user who holds it. Each test then calls
 * through SecuredService.Call, which picks the Authorization header for the caller. The tests
 * share that state, so any test that disables a user or replaces permissions restores what the
 * others rely on, such as Plain being enabled and holding "viewer".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Melretro.CoreServices.Tests
{
    /// <summary>
    /// Core Services with EnableSecurity on, two local accounts of this machine (the Windows-logon stand-in checks
    /// their passwords): an initial user (an administrator) and a plain user holding a "viewer" role, and an SMTP
    /// sink for the invitations.
    /// </summary>
    public sealed class SecuredService : IDisposable
    {
        /// <summary>
        /// The host's SmtpServerPort is set to this value, and the invitation test listens on it.
        /// </summary>
        public const int SmtpPort = 15357;
        /// <summary>
        /// The third account gets a password but never gets a user record, so it can sign in to the
        /// machine but holds no permissions in the service.
        /// </summary>
        public const string AdminName = "melretro_h12a", PlainName = "melretro_h12u", StrangerName = "melretro_h12n";
        public static readonly string Admin = Environment.MachineName + "\\" + AdminName;
        public static readonly string Plain = Environment.MachineName + "\\" + PlainName;
        public static readonly string Stranger = Environment.MachineName + "\\" + StrangerName;
        /// <summary>
        /// Started in the constructor and shut down by Dispose before the local accounts are
        /// removed.
        /// </summary>
        public readonly CoreServicesHost Host;
        public readonly int AdminId, PlainId, ViewerRole;

        public SecuredService()
        {
            // Each password is "Pw-" plus the last five characters of the bare name. The
            // machine-qualified name ends with the bare name, so Basic computes the same password
            // for either form.
            LocalAccount.Add(AdminName, "Pw-" + AdminName.Substring(AdminName.Length - 5));
            LocalAccount.Add(PlainName, "Pw-" + PlainName.Substring(PlainName.Length - 5));
            LocalAccount.Add(StrangerName, "Pw-" + StrangerName.Substring(StrangerName.Length - 5));
            Host = new CoreServicesHost(15355, "melretro_h12_security", new Dictionary<string, string>
            {
                { "EnableSecurity", "True" }, { "InitialUsers", Admin }, { "SmtpServerPort", SmtpPort.ToString() }
            });
            try
            {
                // Id takes the first "Id" in the reply, which is the admin's when the list is
                // filtered to one account.
                AdminId = SecurityAndUsersTests.Id(Call("GET", "/Users?account=" + Uri.EscapeDataString(Admin), Admin).Body);
                ViewerRole = SecurityAndUsersTests.Id(Call("POST", "/Products/1/Roles", Admin, "[{\"Name\":\"viewer\"}]").Body);
                PlainId = SecurityAndUsersTests.Id(Call("POST", "/Users", Admin, "{\"Account\":" + Json(Plain) + ",\"UserType\":\"U\"}").Body);
                // The plain user is only useful to the tests once this grant is made. A user
                // record with no permissions is refused like the stranger.
                Call("POST", "/Permissions", Admin, "{\"UserID\":" + PlainId + ",\"RoleID\":" + ViewerRole + ",\"ProductID\":1}");
            }
            catch (Exception)
            {
                // Removes the local accounts and stops the host if seeding fails, then rethrows so
                // xUnit reports the fixture failure.
                Dispose();
                throw;
            }
        }

        public static string Basic(string account, string password = null)
        {
            // With no password given, it rebuilds the fixture's password from the account's last
            // five characters. Example: for an account ending in "abcde", the header encodes
            // "account:Pw-abcde".
            return "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(account + ":" + (password ?? "Pw-" + account.Substring(account.Length - 5))));
        }

        public static string Json(string text)
        {
            // Only backslashes are doubled, so "MACHINE\name" becomes the JSON string
            // "MACHINE\\name" and the service reads back a single backslash.
            return "\"" + text.Replace("\\", "\\\\") + "\"";
        }

        /// <summary>A call as the account (Basic with its password), or with the given Authorization header.</summary>
        public (HttpStatusCode Status, string Body) Call(string method, string path, string as_, string body = null)
        {
            // A value containing a space is taken as a complete header, for example "Basic …" or
            // "ICSToken …". Null sends no header at all. Any other value is an account name and
            // gets Basic with its derived password.
            string authorization = as_ == null || as_.Contains(" ") ? as_ : Basic(as_);
            // GET and DELETE send no body. Other methods without a body send an empty string
            // instead.
            return Host.Send(method, path, body ?? (method == "GET" || method == "DELETE" ? null : ""), authorization);
        }

        /// <summary>
        /// Each step runs even when the constructor failed part-way, so a rerun starts without
        /// leftover accounts.
        /// </summary>
        public void Dispose()
        {
            Host.Dispose();
            LocalAccount.Remove(AdminName);
            LocalAccount.Remove(PlainName);
            LocalAccount.Remove(StrangerName);
        }
    }

    /// <summary>C2, C3, C4 and C9 over HTTP against the running service, then the rules they rest on.</summary>
    public class SecurityAndUsersTests : IClassFixture<SecuredService>
    {
        readonly SecuredService service;
        readonly string Admin = SecuredService.Admin, Plain = SecuredService.Plain;

        public SecurityAndUsersTests(SecuredService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Reads the first "Id":number in the JSON. "PermissionID" and "RoleID" do not match
        /// because the pattern needs a quote right before "Id". With no match, int.Parse gets an
        /// empty string and throws.
        /// </summary>
        public static int Id(string json)
        {
            return int.Parse(Regex.Match(json, "\"Id\":(\\d+)").Groups[1].Value);
        }

        (HttpStatusCode Status, string Body) Call(string method, string path, string as_, string body = null)
        {
            return service.Call(method, path, as_, body);
        }

        string Token(string account)
        {
            // The Basic sign-in with emit_token=true returns the token as the AuthorizationHeader
            // field of the JSON reply.
            var reply = Call("GET", "/authenticate/basic/?emit_token=true", account);
            Assert.Equal(HttpStatusCode.OK, reply.Status);
            // Escaped characters in the JSON string are turned back into plain text so the header
            // can be sent as-is.
            return Regex.Unescape(Regex.Match(reply.Body, "\"AuthorizationHeader\":\"([^\"]*)\"").Groups[1].Value);
        }

        [Fact]
        public void C2_BasicCredentialsGiveASignedTokenThatAuthenticatesLaterCalls()
        {
            string token = Token(Admin);
            Assert.StartsWith("ICSToken ", token);
            // A token has three colon-separated parts. The tamper test shows they are the base64
            // claims, a tick count that sets expiry, and the part that ties them together.
            Assert.Equal(3, token.Split(':').Length);

            var users = Call("GET", "/Users", token);
            Assert.Equal(HttpStatusCode.OK, users.Status);
            // The service lists accounts in lower case.
            Assert.Contains(SecuredService.Json(Admin.ToLower()), users.Body);
        }

        [Fact]
        public void AnAdministratorsTokenGrantsTheRightsOfItsBasicSignIn()
        {
            Assert.Equal(HttpStatusCode.OK, Call("POST", "/Products/1/Roles", Token(Admin), "[{\"Name\":\"by-token\"}]").Status);
        }

        [Fact]
        public void ARequestThatCantBeReadIsAnsweredBadRequestOnceItsCallerIsLetThrough()
        {
            // These inputs cover a non-numeric query value, a JSON string where an object is
            // expected, truncated JSON and text that is not JSON.
            foreach (var (method, path, body) in new[] { ("GET", "/Alerts?productId=abc", null), ("PUT", "/Dashboard/Views/DbaDashboardVisibility", "\"high\""),
                ("POST", "/Users", "{\"Account\":"), ("POST", "/Users", "not json") })
            {
                var reply = Call(method, path, Admin, body);
                Assert.Equal(HttpStatusCode.BadRequest, reply.Status);
                Assert.Contains("The request could not be read", reply.Body);
            }
            Assert.Contains("Answered 400", service.Host.Log);
            // The same unreadable body from a caller with no credentials gets 403. Authorization
            // runs before the body is read.
            Assert.Equal(HttpStatusCode.Forbidden, Call("POST", "/Users", null, "not json").Status);
        }

        [Fact]
        public void C3_UsersAreCreatedReadUpdatedGivenPermissionsAndDeleted()
        {
            // Both accounts must exist on the host machine, because the service answers 400 for an
            // account the machine lacks.
            string daemon = Environment.MachineName + "\\daemon", bin = Environment.MachineName + "\\bin";
            var created = Call("POST", "/Users", Admin, "{\"Account\":" + SecuredService.Json(daemon) + ",\"UserType\":\"U\"}");
            Assert.Equal(HttpStatusCode.OK, created.Status);
            int id = Id(created.Body);
            int other = Id(Call("POST", "/Users", Admin, "{\"Account\":" + SecuredService.Json(bin) + ",\"UserType\":\"U\"}").Body);
            Assert.Equal(id, Id(Call("GET", "/Users?account=" + Uri.EscapeDataString(daemon), Admin).Body));

            Assert.Equal(HttpStatusCode.OK, Call("PUT", "/Users/" + id + "?isactive=false", Admin).Status);
            Assert.Contains("\"IsEnabled\":false", Call("GET", "/Users/" + id, Admin).Body);
            // Posting permissions with IsEnabled true re-enables the user disabled above and gives
            // it the viewer role in the same call.
            Assert.Equal(HttpStatusCode.OK, Call("POST", "/Users/" + id + "/Permissions", Admin,
                "{\"Account\":" + SecuredService.Json(daemon) + ",\"IsEnabled\":true,\"Roles\":[{\"RoleID\":" + service.ViewerRole + ",\"ProductID\":1}]}").Status);
            string user = Call("GET", "/Users/" + id, Admin).Body;
            Assert.Contains("\"IsEnabled\":true", user);
            Assert.Contains("\"RoleName\":\"viewer\"", user);
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/Users/IsDashboardAdministrator", Admin).Status);

            Assert.Equal(HttpStatusCode.OK, Call("DELETE", "/Users/" + id, Admin).Status);
            // Bulk deletion takes a JSON array of user ids.
            Assert.Equal(HttpStatusCode.OK, Call("PUT", "/Users?method=delete", Admin, "[" + other + "]").Status);
            string users = Call("GET", "/Users", Admin).Body;
            Assert.DoesNotContain("daemon", users);
            // The trailing quote matches only an account string ending in "bin".
            Assert.DoesNotContain("bin\"", users);
        }

        [Fact]
        public void C4_RolesAreCreatedAndPermissionsAssignedUpdatedRevokedAndConfigured()
        {
            int auditor = Id(Call("POST", "/Products/1/Roles", Admin, "[{\"Name\":\"auditor\",\"Description\":\"audits\"}]").Body);
            Assert.Contains("\"Name\":\"auditor\"", Call("GET", "/Roles", Admin).Body);
            Assert.Contains("\"Name\":\"auditor\"", Call("GET", "/Products/1/Roles", Admin).Body);

            Assert.Equal(HttpStatusCode.OK, Call("POST", "/Permissions", Admin, "{\"UserID\":" + service.PlainId + ",\"RoleID\":" + auditor + ",\"ProductID\":1}").Status);
            string user = Call("GET", "/Users/" + service.PlainId, Admin).Body;
            // The pattern depends on the reply's field order: PermissionID, then ProductID, then
            // RoleID.
            int permission = int.Parse(Regex.Match(user, "\"PermissionID\":(\\d+),\"ProductID\":1,\"RoleID\":" + auditor + ",").Groups[1].Value);
            // PUT moves the existing permission to the admin, keeping its id, so the later DELETE
            // removes it from the admin.
            Assert.Equal(HttpStatusCode.OK, Call("PUT", "/Permissions/" + permission, Admin, "{\"UserID\":" + service.AdminId + ",\"RoleID\":" + auditor + ",\"ProductID\":1}").Status);
            Assert.Contains("\"RoleName\":\"auditor\"", Call("GET", "/Users/" + service.AdminId, Admin).Body);
            Assert.Equal(HttpStatusCode.OK, Call("DELETE", "/Permissions/" + permission, Admin).Status);
            Assert.DoesNotContain("auditor", Call("GET", "/Users/" + service.AdminId, Admin).Body);

            // The product's security configuration replaces all its permissions.
            Assert.Equal(HttpStatusCode.OK, Call("POST", "/Products/1/SecurityConfigurations", Admin,
                "[{\"UserID\":" + service.AdminId + ",\"RoleID\":1},{\"UserID\":" + service.PlainId + ",\"RoleID\":" + service.ViewerRole + "}]").Status);
            string users = Call("GET", "/Users", Admin).Body;
            // ServiceUser has id 2. Because it is not in the configuration, it is left with no
            // permissions.
            Assert.Contains("\"Account\":\"ServiceUser\",\"Id\":2,\"IsEnabled\":true,\"Permissions\":[]", users);
            // After the replacement only the two configured permissions remain across all users,
            // and Plain keeps "viewer", which the other tests rely on.
            Assert.Equal(2, Regex.Matches(users, "\"PermissionID\"").Count);
        }

        [Fact]
        public async Task C9_InvitationIsMailedThroughTheConfiguredSmtpServer()
        {
            // The listener starts before the invitation is posted, so the service's connection to
            // the configured SMTP port finds it waiting.
            var listener = new TcpListener(IPAddress.Loopback, SecuredService.SmtpPort);
            listener.Start();
            try
            {
                var received = Task.Run(() => SmtpSink(listener));
                var reply = Call("POST", "/InviteUser", Admin,
                    "{\"FromAddr\":\"admin@example.com\",\"ToList\":\"new.user@example.com\",\"WebURL\":\"http://dashboard.example.com/\"}");
                Assert.Equal(HttpStatusCode.OK, reply.Status);
                // Fails if the sink has not finished its session within 30 seconds. Otherwise the
                // test would wait forever.
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(30000)));
                string mail = await received;
                Assert.Contains("RCPT TO:<new.user@example.com>", mail);
                Assert.Contains("Subject: Welcome to Melretro CWF", mail);
                Assert.Contains("console at http://dashboard.example.com/.", mail);
            }
            finally
            {
                // Frees the port even when an assertion fails.
                listener.Stop();
            }
        }

        /// <summary>Accepts one SMTP session, answering every command, and returns what the client sent.</summary>
        static string SmtpSink(TcpListener listener)
        {
            // The session ends on QUIT or when the client closes the stream, because ReadLine then
            // returns null. Each line received, commands and message body alike, goes into the
            // returned text.
            using (var client = listener.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                var text = new StringBuilder();
                bool data = false;
                writer.WriteLine("220 sink");
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    text.AppendLine(line);
                    // While in DATA, lines are message content and only a lone "." ends it. A body
                    // line that starts with QUIT is therefore not taken as a command.
                    if (data)
                    {
                        if (line == ".") { data = false; writer.WriteLine("250 queued"); }
                    }
                    else if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase)) { data = true; writer.WriteLine("354 go on"); }
                    else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase)) { writer.WriteLine("221 bye"); break; }
                    else writer.WriteLine("250 ok");
                }
                return text.ToString();
            }
        }

        [Fact]
        public void AuthenticationRejectsAnonymousCallsBadPasswordsDisabledUsersAndAlteredTokens()
        {
            // With security on, the code's authorization policy refuses a call without credentials, even /Version.
            Assert.Equal(HttpStatusCode.Forbidden, Call("GET", "/Version", null).Status);
            // A known account with the wrong password gets 401, while no credentials at all gets
            // 403.
            Assert.Equal(HttpStatusCode.Unauthorized, Call("GET", "/Version", SecuredService.Basic(Admin, "wrong")).Status);
            // Without its domain the account's name is refused; an account of this machine holding no permissions is refused too.
            var unknown = Call("GET", "/Version", SecuredService.Basic(SecuredService.AdminName));
            Assert.Equal(HttpStatusCode.Unauthorized, unknown.Status);
            Assert.Contains("in the form domain", unknown.Body);
            var stranger = Call("GET", "/Version", SecuredService.Stranger);
            Assert.Equal(HttpStatusCode.BadRequest, stranger.Status);
            Assert.Contains("no permissions", stranger.Body);

            string[] token = Token(Admin).Split(':');
            string claims = Encoding.UTF8.GetString(Convert.FromBase64String(token[0].Substring("ICSToken ".Length)));
            // Re-encodes the claims with the user id changed while keeping the other two parts.
            // The service answers 401 because they no longer match.
            string altered = "ICSToken " + Convert.ToBase64String(Encoding.UTF8.GetBytes(claims.Replace("\"Id\":" + service.AdminId, "\"Id\":0")));
            Assert.Equal(HttpStatusCode.Unauthorized, Call("GET", "/Version", altered + ":" + token[1] + ":" + token[2]).Status);
            // Replacing only the tick part with a moment one minute in the past makes the token
            // expired, which is answered 403 rather than 401.
            string expired = token[0] + ":" + DateTime.UtcNow.AddMinutes(-1).Ticks + ":" + token[2];
            Assert.Equal(HttpStatusCode.Forbidden, Call("GET", "/Version", expired).Status);

            Assert.Equal(HttpStatusCode.OK, Call("PUT", "/Users/" + service.PlainId + "?isactive=false", Admin).Status);
            Assert.Equal(HttpStatusCode.Forbidden, Call("GET", "/Version", Plain).Status);
            // Re-enables the plain user so the other tests sharing the fixture can still call as
            // Plain.
            Assert.Equal(HttpStatusCode.OK, Call("PUT", "/Users/" + service.PlainId + "?isactive=true", Admin).Status);
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/Version", Plain).Status);
        }

        [Fact]
        public void AuthorizationLetsOnlyAdministratorsChangeAnything()
        {
            // Reading is open to the plain user's viewer role, but changes are answered 403.
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/Roles", Plain).Status);
            Assert.Equal(HttpStatusCode.Forbidden, Call("POST", "/Products/1/Roles", Plain, "[{\"Name\":\"x\"}]").Status);
            Assert.DoesNotContain("\"Name\":\"x\"", Call("GET", "/Roles", Admin).Body);

            // This endpoint answers 400 with a message rather than 403 for a caller who is not an
            // administrator.
            var notAdmin = Call("GET", "/Users/IsDashboardAdministrator", Plain);
            Assert.Equal(HttpStatusCode.BadRequest, notAdmin.Status);
            Assert.Contains("not a dashboard administrator", notAdmin.Body);
        }

        [Fact]
        public void UserAndPermissionRulesRejectDuplicatesUnknownAccountsSelfDeletionAndBadInput()
        {
            Assert.Equal(HttpStatusCode.Conflict, Call("POST", "/Users", Admin, "{\"Account\":" + SecuredService.Json(Plain) + ",\"UserType\":\"U\"}").Status);
            Assert.Equal(HttpStatusCode.BadRequest, Call("POST", "/Users", Admin,
                "{\"Account\":" + SecuredService.Json(Environment.MachineName + "\\no_such_account_h12") + ",\"UserType\":\"U\"}").Status);
            // Renaming a user to an account another user already has is a conflict.
            Assert.Equal(HttpStatusCode.Conflict, Call("PUT", "/Users/" + service.PlainId + "?newname=" + Uri.EscapeDataString(Admin), Admin).Status);
            var self = Call("DELETE", "/Users/" + service.AdminId, Admin);
            Assert.Contains("Not allowed to delete yourself", self.Body);
            // The refused self-deletion leaves the admin in place.
            Assert.Equal(HttpStatusCode.OK, Call("GET", "/Users/" + service.AdminId, Admin).Status);

            Assert.Equal(HttpStatusCode.BadRequest, Call("GET", "/Users/abc", Admin).Status);
            // Listing the same user twice in a product's security configuration is rejected as a
            // whole.
            Assert.Equal(HttpStatusCode.BadRequest, Call("POST", "/Products/1/SecurityConfigurations", Admin,
                "[{\"UserID\":" + service.AdminId + ",\"RoleID\":1},{\"UserID\":" + service.AdminId + ",\"RoleID\":" + service.ViewerRole + "}]").Status);
            // The rejected configuration changed nothing: Plain still holds "viewer".
            Assert.Contains("\"RoleName\":\"viewer\"", Call("GET", "/Users/" + service.PlainId, Admin).Body);
        }
    }
}

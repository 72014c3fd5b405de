/*
 * Authenticates each incoming web request by the scheme of its Authorization header. For Basic, it
 * decodes the credentials, logs the account on to Windows and gathers its groups, then merges the
 * permissions of repository users that match those groups. For ICSToken, it checks the token's
 * expiry and signature and resolves the user. For NTLM or Negotiate, it takes the Windows identity
 * the transport already established. Each successful path stores a UserPrincipal under the message
 * property "Principal", which CustomAuthorizationPolicy reads later. The Basic and ICSToken paths
 * share a cache of principals keyed by the lowercased account name.
 */
using System.IdentityModel.Policy;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IdentityModel.Claims;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Helpers;
using Melretro.CoreServices.Properties;
using System.IdentityModel.Selectors;
using PluginCommon;
using PluginCommon.Authentication;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using TracerX;
using System.Security.Permissions;
using Melretro.CoreServices.Common.Extensions;
using System.Text;
using System.IdentityModel.Tokens;
using System.ServiceModel.Web;

namespace Melretro.CoreServices.Authentication
{
    public class CustomAuthenticationManager : ServiceAuthenticationManager
    {
        private static readonly Logger LogX = Logger.GetLogger("CustomAuthorizationManager");

        /// <summary>
        /// Scheme matching ignores case and includes the trailing space, so a header of just
        /// "Basic" with no credentials falls through to the base manager.
        /// </summary>
        public override ReadOnlyCollection<IAuthorizationPolicy> Authenticate(ReadOnlyCollection<IAuthorizationPolicy> authPolicy, Uri listenUri, ref Message message)
        {


            using (LogX.InfoCall("Authenticate"))
            {
                string authHeader = WebOperationContext.Current.IncomingRequest.Headers.Get("Authorization");

                if (authHeader != null)
                {
                    if (authHeader.StartsWith("BASIC ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return BasicAuthentication(authHeader, authPolicy, listenUri, ref message);
                    }
                    else if (authHeader.StartsWith("ICSToken ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return SwtAuthentication(authHeader, authPolicy, listenUri, ref message);
                    }
                    else if (authHeader.StartsWith("NTLM ", StringComparison.InvariantCultureIgnoreCase)
                        || authHeader.StartsWith("Negotiate ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The base result is discarded; NativeAuthentication then reads the
                        // Windows identity from the message's security property and returns the
                        // incoming authPolicy unchanged.
                        base.Authenticate(authPolicy, listenUri, ref message);
                        return NativeAuthentication(ref message, authPolicy);
                    }
                }
                // No header, or an unrecognised scheme, leaves authentication entirely to the base
                // manager and sets no "Principal".
                return base.Authenticate(authPolicy, listenUri, ref message);
            }
        }

        /// <summary>
        /// Rejects a missing or anonymous Windows identity, then looks the user up by the Windows
        /// name (such as DOMAIN\name). A user that is not in the repository, or is disabled, is
        /// rejected by throwing.
        /// </summary>
        private ReadOnlyCollection<IAuthorizationPolicy> NativeAuthentication(ref Message message, ReadOnlyCollection<IAuthorizationPolicy> authPolicy)
        {

            // Yay!  we're authenticated.
            SecurityMessageProperty security = message.Properties.Security;
            var windowsIdentity = security.ServiceSecurityContext.WindowsIdentity;
            if(windowsIdentity == null||windowsIdentity.IsAnonymous)
            {
                throw new SecurityTokenValidationException("User credentials not valid for this domain");
            }
            string userid = windowsIdentity.Name;
            var user = RepositoryHelper.GetUser(userid);
            if (user == null || !user.IsEnabled)
            {
                throw new SecurityTokenValidationException("User id is not an authorized user");

            }
            WindowsPrincipal principal = new WindowsPrincipal(windowsIdentity);
           
            string[] roles = null;
            // Only user types "M" and "A" get the "admin" role; every other type leaves roles
            // null.
            switch (user.UserType)
            {
                case "M":
                case "A":
                    roles = new string[] { "admin" };
                    break;
            }

            UserPrincipal iudaPrincipal = new UserPrincipal(user, principal, roles);
            message.Properties["Principal"] = iudaPrincipal;
            return authPolicy;
        }
        /// <summary>
        /// Expects a header of the form "ICSToken claims:expiry:signature". The second split stops
        /// at three parts, so only the signature may contain colons: "ICSToken a:b:c:d" yields
        /// claims "a", expiry "b" and signature "c:d". Malformed headers send 401 and return null.
        /// </summary>
        private ReadOnlyCollection<IAuthorizationPolicy> SwtAuthentication(string header, ReadOnlyCollection<IAuthorizationPolicy> authPolicy, Uri listenUri, ref Message message)
        {
            var headers = header.Split(new char[] { ' ' }, 2);
            if (headers.Length != 2)
            {
                WebHelper.SendUnauthorized("User id or password not valid for basic authentication");
                return null;
            }
           
            headers = headers[1].Split(new char[] { ':' }, 3);
            
            
           

            if (headers.Length != 3)
            {
                WebHelper.SendUnauthorized("User id or password not valid for basic authentication");
                return null;
            }

            var user = new AuthenticatedUser(AuthenticatedUser.GetDeserializedClaims(headers[0]), headers[2]);
            user.ExpiryTime = AuthenticatedUser.GetDeserializedExpiryTime(headers[1]);

            // Requirement: Do not allow user to perform any action if token is pre-expired
            if (DateTime.Compare(user.ExpiryTime, DateTime.UtcNow) < 0)
            {
                WebHelper.SendForbidden();
                return null;
            }

            // Requirement: Can not tamper the token.
            string key = EncryptionHelper.QuickDecrypt(Settings.Default.TokenSigningKey);


            // The signature is checked with the key that Authenticate.GetUserToken signs with, so
            // any edit to the claims or the expiry fails here.
            if (!user.IsSignatureValid(Encoding.ASCII.GetBytes(key)))
                throw new SecurityTokenValidationException("Authentication token is invalid");

            // Requirement: The user id should be a valid enabled user in the MELRETRO database
            int iderauserid = user.User.Id;
            User iudaUser = null;
            // An Id of 0 means the user is taken as carried in the token's claims; any other Id is
            // reloaded from the repository.
            if (iderauserid == 0)
            {
                iudaUser = user.User;
            }
            else
            {
                iudaUser = RepositoryHelper.GetUser(iderauserid);
            }
            if (iudaUser == null)
            {
                throw new SecurityTokenValidationException("Authentication token is invalid (user)");
            }
            string account = iudaUser.Account;
            List<string> roles = iudaUser.UserType == "M" || iudaUser.UserType == "A" ? new List<string> { "admin" } : new List<string>();
            List<string> groups = new List<string>();
            
            if (!iudaUser.IsEnabled)
            {
                WebHelper.SendForbidden();
                return null;
            }

            // Check if we have existing login

            CachedCredential cachedCred = null;

            // A cached entry whose Expires time is not in the future is removed, which forces the
            // principal to be rebuilt below.
            if (!string.IsNullOrEmpty(account) && cache.TryGetValue(account.ToLower(), out cachedCred) && cachedCred.Expires <= DateTime.UtcNow)
            {
                cache.Remove(account.ToLower());
                cachedCred = null;
            }
            if (cachedCred == null)
            {

                // The cache and the GenericIdentity are keyed by account, so a user without an
                // account gets 401 here.
                if (string.IsNullOrEmpty(account))
                {
                    WebHelper.SendUnauthorized("Authentication token is invalid (identity)");
                    return null;
                }
                
               var dbUser = RepositoryHelper.GetUser(account);
               
                if(iudaUser == null && dbUser == null){
                    throw new SecurityTokenValidationException("Authentication token is invalid (user)");
                }
                // When the account exists in the repository, its permissions replace whatever
                // permissions the token-derived user carried.
                if (dbUser != null)
                {
                    iudaUser.Permissions = dbUser.Permissions;
                }
                
                GenericIdentity identity = new GenericIdentity(account, "ICSToken");

                // Unqualified, this resolves to the internal SimplePrincipal declared below in
                // this namespace, so the (empty) groups act as its roles.
                SimplePrincipal iudaPrincipal = new SimplePrincipal(identity, groups.ToArray());
                UserPrincipal pluginPrincipal = new UserPrincipal(iudaUser, iudaPrincipal, roles.ToArray());
                cachedCred = new CachedCredential { Expires = DateTime.UtcNow, Principal = pluginPrincipal };
                // An entry already stored for the account is left in place rather than
                // overwritten.
                if (!cache.ContainsKey(account.ToLower()))
                {
                    cache[account.ToLower()] = cachedCred;
                }
            }
            message.Properties["Principal"] = cachedCred.Principal;
            return authPolicy;
        }
        // One manager serves all the requests of its host at once
        IDictionary<string, CachedCredential> cache = new System.Collections.Concurrent.ConcurrentDictionary<string, CachedCredential>();
        /// <summary>
        /// Cache key is the full user name as sent, lowercased, so "CORP\Alice" and "corp\alice"
        /// share one entry. A still-valid entry skips the Windows logon; otherwise the principal is
        /// rebuilt and stored.
        /// </summary>
        private ReadOnlyCollection<IAuthorizationPolicy> BasicAuthentication(string header, ReadOnlyCollection<IAuthorizationPolicy> authPolicy, Uri listenUri, ref Message message)
        {
            string[] headers = getUsernamePasswordFromHeader(header);
            if (headers == null)
                return null;
            CachedCredential cachedCred = null;
            string cacheKey = headers[0].ToLower();
            if (cache.TryGetValue(cacheKey, out cachedCred))
            {
                if (cachedCred.Expires > DateTime.UtcNow)
                {
                    message.Properties["Principal"] = cachedCred.Principal;
                }
                else
                {
                    cache.Remove(cacheKey);
                    cachedCred = null;
                }
            }
            if (cachedCred == null)
            {
                // getUser never returns null, so an account missing from the repository still
                // reaches the enabled check and the logon.
                User user = getUser(headers[0]);
                if (!user.IsEnabled)
                {
                    WebHelper.SendForbidden();
                    return null;
                }
                // Validate performs the actual Windows logon. It returns null only when the name
                // has no domain part, after 401 has already been sent, and throws on other
                // failures.
                IPrincipal principal = Validate(headers[0], headers[1]);


                string[] roles = null;
                switch (user.UserType)
                {
                    case "M":
                    case "A":
                        roles = new string[] { "admin" };
                        break;
                }
                if (principal == null)
                    return null;
                var userPrincipal = principal as PluginCommon.Authentication.SimplePrincipal;
                // Permissions of the repository users that match the account's Windows groups are
                // appended to the user's own. If the result is still empty, the request fails with
                // 400.
                user.Permissions.AddRange(addGroupPermissions(user, userPrincipal.groupUsers));
                if (user.Permissions.Count == 0)
                {
                    throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "User has no permissions in any product");
                }
                var iudaPrincipal = new UserPrincipal(user, principal, roles);
                cachedCred = new CachedCredential { Expires = DateTime.UtcNow, Principal = iudaPrincipal };
                cache[cacheKey] = cachedCred;
            }
            message.Properties["Principal"] = cachedCred.Principal;
            
            return authPolicy;
        }

        /// <summary>
        /// Lookup uses the lowercased account. A missing user becomes a new User of type "U", so
        /// callers can dereference the result without a null check.
        /// </summary>
        User getUser(string account)
        {
            var user = RepositoryHelper.GetUser(account.ToLower());
            if (user == null)
            {
                user = new User(account, "U", true);
            }
            return user;
        }
        /// <summary>
        /// Same checks as the Basic path of Authenticate, but it uses no cache, writes no message
        /// property and returns the principal directly. It also does not reject a user left with no
        /// permissions.
        /// </summary>
        public IPrincipal BasicAuthentication(string header)
        {
            string[] headers = getUsernamePasswordFromHeader(header);
            if (headers == null)
                return null;


            User user = getUser(headers[0]);


            if (!user.IsEnabled)
            {
                WebHelper.SendForbidden();
                return null;
            }


            IPrincipal ipr = Validate(headers[0], headers[1]);
            if (ipr == null)
                return null;

            string[] roles = null;
            switch (user.UserType)
            {
                case "M":
                case "A":
                    roles = new string[] { "admin" };
                    break;
            }
            var userPrincipal = ipr as PluginCommon.Authentication.SimplePrincipal;
            user.Permissions.AddRange(addGroupPermissions(user, userPrincipal.groupUsers));
            return new UserPrincipal(user, ipr, roles);
        }

        
        /// <summary>
        /// Same token checks as the private overload, but it does not touch the cache and always
        /// builds a fresh principal.
        /// </summary>
        public IPrincipal SwtAuthentication(string header)
        {
            var headers = header.Split(new char[] { ' ' }, 2);
            if (headers.Length != 2)
            {
                WebHelper.SendUnauthorized("User id or password not valid for basic authentication");
                return null;
            }

            headers = headers[1].Split(new char[] { ':' }, 3);




            if (headers.Length != 3)
            {
                WebHelper.SendUnauthorized("User id or password not valid for basic authentication");
                return null;
            }

            var user = new AuthenticatedUser(AuthenticatedUser.GetDeserializedClaims(headers[0]), headers[2]);
            user.ExpiryTime = AuthenticatedUser.GetDeserializedExpiryTime(headers[1]);

            // Requirement: Do not allow user to perform any action if token is pre-expired
            if (DateTime.Compare(user.ExpiryTime, DateTime.UtcNow) < 0)
            {
                WebHelper.SendForbidden();
                return null;
            }

            // Requirement: Can not tamper the token.
            string key = EncryptionHelper.QuickDecrypt(Settings.Default.TokenSigningKey);


            if (!user.IsSignatureValid(Encoding.ASCII.GetBytes(key)))
                throw new SecurityTokenValidationException("Authentication token is invalid");

            // Requirement: The user id should be a valid enabled user in the MELRETRO database
            int iderauserid = user.User.Id;
            User iudaUser = null;
            if (iderauserid == 0)
            {
                iudaUser = user.User;
            }
            else
            {
                iudaUser = RepositoryHelper.GetUser(iderauserid);
            }
            if (iudaUser == null)
            {
                throw new SecurityTokenValidationException("Authentication token is invalid (user)");
            }
            string account = iudaUser.Account;
            List<string> roles = iudaUser.UserType == "M" || iudaUser.UserType == "A" ? new List<string> { "admin" } : new List<string>();
            List<string> groups = new List<string>();

            if (!iudaUser.IsEnabled)
            {
                WebHelper.SendForbidden();
                return null;
            }

            if (string.IsNullOrEmpty(account))
            {
                WebHelper.SendUnauthorized("Authentication token is invalid (identity)");
                return null;
            }

            var dbUser = RepositoryHelper.GetUser(account);

            if (iudaUser == null && dbUser == null)
            {
                throw new SecurityTokenValidationException("Authentication token is invalid (user)");
            }
            if (dbUser != null)
            {
                iudaUser.Permissions = dbUser.Permissions;
            }

            GenericIdentity identity = new GenericIdentity(account, "ICSToken");

            // groups is always empty here, so the group-user list passed to the principal is empty
            // as well.
            ReadOnlyCollection<User> allGroupUsers = getGroupUsers(groups.ToArray());

            PluginCommon.Authentication.SimplePrincipal iudaPrincipal = new PluginCommon.Authentication.SimplePrincipal(identity, groups.ToArray(),allGroupUsers);
            return new UserPrincipal(iudaUser, iudaPrincipal, roles.ToArray());
        }

        /// <summary>
        /// Collects the permissions of every matched group user except one whose account equals the
        /// user's own. This exact, case-sensitive match keeps a user listed among its own groups
        /// from duplicating its permissions.
        /// </summary>
        private List<UserPermission> addGroupPermissions(User user, ReadOnlyCollection<User> groupUsers)
        {
            var groupPermissions = new List<UserPermission>();
            foreach (var group in groupUsers)
            {
                if (user.Account != group.Account)
                {
                    groupPermissions.AddRange(group.Permissions);
                }
            }
            return groupPermissions;
        }
        public IPrincipal Validate(string userName, string password)
        {
            IPrincipal ipr = null;
            string domain = null;

            var parts = userName.Split('\\');
            if (parts.Length == 1)
            {
                LogX.InfoCall("\n\n Attempt to login without passing the domain name.");
                WebHelper.SendUnauthorized("username should be in the form domain\\username");
                return null;
            }
            else
                if (parts.Length == 2)
            {
                if (string.IsNullOrEmpty(password))
                    throw new ArgumentException("Password is not specified.");
                userName = parts[1];
                domain = parts[0];

                ImpersonationContext ImpCtx = new ImpersonationContext(domain, userName, password);
                try
                {
                    List<string> groupList = new List<string>();
                    // LogonUser throws Win32Exception when Windows rejects the credentials, so
                    // execution continues only for a valid logon.
                    ImpCtx.LogonUser();

                    try
                    {
                        // Inside RunAs, the current Windows identity is the logged-on user, so its
                        // token yields that user's groups. A failure here is only logged, and the
                        // user continues with no groups.
                        ImpCtx.RunAs(delegate
                        {
                            groupList = GetGroups(WindowsIdentity.GetCurrent().Token);
                        });
                    }
                    catch (Exception w)
                    {
                        LogX.ErrorCall("Something went wrong getting the groups for this user: " + w.Message);
                    }
                    // The identity carries the bare user name, without the domain part.
                    GenericIdentity identity = new GenericIdentity(userName, "Windows");

                    string[] windowsGroups = groupList.ToArray();
                    LogX.InfoCall("\n\nGroups for this user: " + string.Join(",", windowsGroups));

                    ReadOnlyCollection<User> allGroupUsers = getGroupUsers(windowsGroups);

                    ipr = new PluginCommon.Authentication.SimplePrincipal(identity, windowsGroups, allGroupUsers);
                }
                finally
                {
                    // Disposing the context releases the WindowsIdentity created by LogonUser,
                    // including when the logon threw.
                    if (ImpCtx != null)
                    {
                        ImpCtx.Dispose();
                    }
                }
            }
            else
            {
                throw new ArgumentException("Incorrect user name format");
            }

            return ipr;
        }
        /// <summary>
        /// Translates each group SID of the token into an account name such as "DOMAIN\Group". If
        /// any translation fails, the names gathered so far are kept and the error is logged.
        /// </summary>
        private List<string> GetGroups(IntPtr userToken)
        {
            List<string> groups = new List<string>();


            //WindowsIdentity and fetch the groups
            // This is where I am getting the Windows Identity of the user and the groups
            try
            {
                WindowsIdentity wi = new WindowsIdentity(userToken);
                foreach (var group in wi.Groups)
                {

                    groups.Add(group.Translate(typeof(NTAccount)).ToString());
                }
            }
            catch (Exception ex)
            {
                LogX.ErrorCall("Unable to get the groups for this user." + ex.Message);
            }

            //Sort the Groups List for easier search

            groups.Sort();
            return groups;
        }

        /// <summary>
        /// Each Windows group name is looked up as a repository user; names with no match are
        /// skipped, and the order of the input is kept.
        /// </summary>
        ReadOnlyCollection<User> getGroupUsers(string[] nativeGroups)
        {
            List<User> users = new List<User>();

            //This is where I am checking if my groups are present in the MELRETRO schema

            User user;
            foreach (var group in nativeGroups)
            {
                user = RepositoryHelper.GetUser(group);
                if (user != null)
                {
                    users.Add(user);
                }
            }

            return new ReadOnlyCollection<User>(users);
        }

        /// <summary>
        /// Decodes "Basic &lt;base64&gt;" into ASCII "user:password" and splits at the first colon
        /// only, so "corp\alice:p:w" yields user "corp\alice" and password "p:w". Invalid base64
        /// makes Convert.FromBase64String throw FormatException.
        /// </summary>
        string[] getUsernamePasswordFromHeader(string header)
        {
            //Parse the header to get the username and password. 
            var headers = header.Split(new char[] { ' ' }, 2);
            if (headers.Length != 2)
            {
                WebHelper.SendUnauthorized("User id or password not valid for basic authentication");
                return null;
            }

            var encoded = Convert.FromBase64String(headers[1]);
            header = Encoding.ASCII.GetString(encoded);

            headers = header.Split(new char[] { ':' }, 2);

            if (headers.Length != 2)
            {
                WebHelper.SendUnauthorized("User id or password not valid for basic authentication");
                return null;
            }
            
            return headers;
        }

    }
    /// <summary>
    /// The groups given to the constructor serve as roles. IsInRole compares them ignoring case and
    /// returns false when there are none.
    /// </summary>
    [Serializable]
    internal class SimplePrincipal : IPrincipal
    {
        private IIdentity identity;
        internal string[] Roles { get; set; }

        internal SimplePrincipal(IIdentity identity, string[] groups)
        {
            this.identity = identity;
            Roles = groups;
        }

        public IIdentity Identity
        {
            get { return identity; }
        }

        public bool IsInRole(string role)
        {
            if (Roles == null || Roles.Length == 0) return false;
            return Roles.Contains(role, StringComparer.InvariantCultureIgnoreCase);
        }
    }

    //Class to Maintain Cached credentials
    class CachedCredential
    {
        /// <summary>
        /// Principal handed to later requests of the same account while the entry is valid.
        /// </summary>
        public IPrincipal Principal { get; set; }
        /// <summary>
        /// UTC time after which the entry is treated as stale and rebuilt.
        /// </summary>
        public DateTime Expires { get; set; }
    }
}

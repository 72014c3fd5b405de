/*
 * Wraps an identity as an IPrincipal whose role checks are answered from the group names given at
 * construction, kept beside a read-only list of group users.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;

namespace PluginCommon.Authentication
{
    /// <summary>
    /// A principal with the groups of the signed-in account and the repository users standing for those groups.
    /// </summary>
    [Serializable]
    public class SimplePrincipal : IPrincipal
    {
        private readonly IIdentity identity;

        public SimplePrincipal(IIdentity identity, string[] groups, ReadOnlyCollection<User> groupUsers)
        {
            this.identity = identity;
            // Null groups or group users become empty, so IsInRole and readers of groupUsers need
            // no null check.
            Groups = groups ?? new string[0];
            this.groupUsers = groupUsers ?? new ReadOnlyCollection<User>(new User[0]);
        }

        public string[] Groups { get; private set; }

        public readonly ReadOnlyCollection<User> groupUsers;

        public IIdentity Identity
        {
            get { return identity; }
        }

        public bool IsInRole(string role)
        {
            // Matching ignores case: with groups {"Admin"}, IsInRole("admin") is true.
            return Groups.Contains(role, StringComparer.InvariantCultureIgnoreCase);
        }
    }
}

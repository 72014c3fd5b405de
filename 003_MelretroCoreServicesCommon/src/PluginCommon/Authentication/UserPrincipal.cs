using System;
using System.Linq;
using System.Security.Principal;
using Melretro.CoreServices.Common;

namespace PluginCommon.Authentication
{
    /// <summary>
    /// The principal of a request: the repository user, the principal its credentials gave (Windows, token...)
    /// and the roles its user type grants ("admin" for administrators).
    /// </summary>
    public class UserPrincipal : IPrincipal
    {
        private readonly IPrincipal principal;
        private readonly string[] roles;

        public UserPrincipal(User user, IPrincipal principal, string[] roles)
        {
            User = user;
            this.principal = principal;
            this.roles = roles ?? new string[0];
        }

        public User User { get; private set; }

        public IIdentity Identity
        {
            get { return principal != null ? principal.Identity : new GenericIdentity(User.Account ?? ""); }
        }

        public bool IsInRole(string role)
        {
            if (roles.Contains(role, StringComparer.InvariantCultureIgnoreCase))
                return true;
            return principal != null && principal.IsInRole(role);
        }

        /// <summary>
        /// True for an administrator, or a user holding the administrator role on the core services product.
        /// </summary>
        public bool isAdminForCWF(Product cwfProduct)
        {
            if (IsInRole(Constants.CWF_ADMIN_ROLE))
                return true;
            if (cwfProduct == null || User == null || User.Permissions == null)
                return false;
            return User.Permissions.Any(p => p.ProductID == cwfProduct.Id &&
                string.Equals(p.RoleName, Constants.CWF_ADMIN_ROLE, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}

/*
 * Decides per WCF call whether the caller may proceed. It reads the caller's UserPrincipal and
 * HTTP method from the current operation context and the claim sets from the passed context, then
 * hands them to isAuthorized. A non-GET call from someone outside the admin role gets a forbidden
 * response and is refused. Any remaining caller needs a system-issued role claim.
 */
using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Claims;
using System.ServiceModel;
using TracerX;
using PluginCommon.Authentication;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Helpers;

namespace Melretro.CoreServices.Authorization
{
    public class CustomAuthorizationManager : ServiceAuthorizationManager
    {
        static readonly Logger LogX = Logger.GetLogger("CustomAuthorizationManager");

        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            using (LogX.InfoCall("CheckAccessCore"))
            {
                var context = OperationContext.Current;

                UserPrincipal user = context.ServiceSecurityContext.AuthorizationContext.Properties["Principal"] as UserPrincipal;
                var requestProperties = context.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
                var claimSets = operationContext.ServiceSecurityContext.AuthorizationContext.ClaimSets;
                return isAuthorized(user, requestProperties, claimSets);
            }
            
        }

        public bool isAuthorized(UserPrincipal user, HttpRequestMessageProperty requestProperties, ReadOnlyCollection<ClaimSet> claimSets)
        {
            // the main CWF Admin user may also change settings
            var isCWFAdmin = user.IsInRole(Constants.CWF_ADMIN_ROLE);

            // only admins allowed to change plugin settings, all other have read only access
            var method = requestProperties.Method;
            // The comparison ignores case, so "get" counts as read-only, while HEAD, POST and
            // other verbs need the admin role.
            var isReadOnly = String.Compare(method, "GET", true) == 0;
            if (!isCWFAdmin && !isReadOnly)
            {
                Helpers.WebHelper.SendForbidden();
                return false;
            }
            
            // only allow callers holding a role claim issued by the system
            foreach (var claimSet in claimSets)
            {
                if (claimSet.Issuer == ClaimSet.System)
                {
                    // The first matching claim returns true, so any role claim is enough and its
                    // value is never checked.
                    foreach (var claim in claimSet.FindClaims("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", Rights.PossessProperty))
                    {
                        return true;
                    }
                }
            }
         
            // Also reached when claimSets is empty; unlike the verb check, no forbidden response
            // is sent here.
            return false;
        }
    }
}

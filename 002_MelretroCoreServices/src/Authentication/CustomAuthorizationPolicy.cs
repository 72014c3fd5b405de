/*
 * Turns the principal stored by CustomAuthenticationManager into claims for the service's
 * authorization. Evaluate reads the "Principal" message property and publishes it as the context's
 * Principal and Identities. It then adds a UserClaimSet of name, id, SID and role claims, which
 * Authenticate.GetUserToken later looks for. A per-evaluation state object makes the claims be
 * added once, and a missing principal ends the request with 403.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IdentityModel.Policy;
using System.IdentityModel.Claims;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Properties;
using System.ServiceModel.Channels;
using PluginCommon;
using PluginCommon.Authentication;
using Melretro.CoreServices.Helpers;
using TracerX;
using System.IO.IsolatedStorage;
using System.IdentityModel.Tokens;

namespace Melretro.CoreServices.Authentication
{
    public class CustomAuthorizationPolicy : IAuthorizationPolicy
    {
        public const string CLAIMTYPE_GROUP = "http://schemas.xmlsoap.org/claims/Group";
        public const string CLAIMTYPE_ROLE = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role";

        private readonly string _id;

        public CustomAuthorizationPolicy()
        {
            _id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Returns null when there is no operation context (the exception is swallowed), when no
        /// "Principal" property exists, or when the property is not a UserPrincipal.
        /// </summary>
        public static UserPrincipal GetCurrentUser()
        {
            try
            {
                object objPrincipal = null;

                if (OperationContext.Current.IncomingMessageProperties.TryGetValue("Principal", out objPrincipal))
                {
                    return objPrincipal as UserPrincipal;
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            CustomAuthState myState = null;

            if (state == null)
                state = new CustomAuthState();

            myState = (CustomAuthState)state;

            // A later Evaluate pass with the same state returns at once, so the claim set is not
            // added twice.
            if (myState.ClaimsAdded)
                return true;

            UserPrincipal principal = GetCurrentUser();

            // UserNotAuthorized always throws, so principal is non-null below.
            if (principal == null)
            {
                UserNotAuthorized();
            }

            List<Claim> roleClaims = null;

            evaluationContext.Properties["Principal"] = principal;
            evaluationContext.Properties["Identities"] = new List<IIdentity> { principal.Identity };

            roleClaims = GetRoleClaims(principal);

            myState.ClaimsAdded = true;

            // GetRoleClaims always returns at least three claims (name, PPID and the "user" role),
            // so the claim set is added whenever this line is reached.
            if (roleClaims != null && roleClaims.Count > 0)
                evaluationContext.AddClaimSet(this, new UserClaimSet(principal, Issuer, roleClaims));

            return true;
        }

        static void UserNotAuthorized()
        {
            // Status and description are set before the throw, so the 403 response carries the
            // text "User is not authorized."
            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
            WebOperationContext.Current.OutgoingResponse.StatusDescription = "User is not authorized.";
            throw new WebFaultException(HttpStatusCode.Forbidden);
        }

        private List<Claim> GetRoleClaims(UserPrincipal principal)
        {
            List<Claim> roleClaims = new List<Claim>();
            User user = principal.User;
            roleClaims.Add(new Claim(ClaimTypes.NameIdentifier, user.Account, Rights.Identity));
            roleClaims.Add(new Claim(ClaimTypes.PPID, user.Id, Rights.PossessProperty));
            if (!string.IsNullOrEmpty(user.SID))
            {
                roleClaims.Add(new Claim(ClaimTypes.Sid, user.SID, Rights.PossessProperty));
            }
            roleClaims.Add(new Claim(CLAIMTYPE_ROLE, "user", Rights.PossessProperty));
            // Admin comes from the principal's roles, which the authentication manager sets only
            // for user types "M" and "A".
            if (principal.IsInRole("admin"))
            {
                roleClaims.Add(new Claim(CLAIMTYPE_ROLE, "admin", Rights.PossessProperty));
            }
            return roleClaims;
        }

        public ClaimSet Issuer
        {
            get { return ClaimSet.System; }
        }

        public string Id
        {
            get { return _id; }
        }

        class CustomAuthState
        {
            public bool ClaimsAdded { get; set; }
        }
    }
}

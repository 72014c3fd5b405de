/*
 * Builds a signed token for a caller who has already been authenticated. It takes the first
 * UserClaimSet from the current operation's authorization context and copies its user. It then
 * sets an expiry time, signs the claims with the decrypted signing key and, when asked, also fills
 * in a ready-made authorization header.
 */
using System.IdentityModel.Policy;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Web;

using System;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Common.Authentication;
using Melretro.CoreServices.Common.Extensions;
using Melretro.CoreServices.Helpers;
using Melretro.CoreServices.Properties;
using System.IdentityModel.Selectors;
using System.IdentityModel.Claims;
using System.IdentityModel.Tokens;

using PluginCommon.Authentication;
using System.ServiceModel.Channels;
using System.Text;
using TracerX;

namespace Melretro.CoreServices.Authentication
{
    internal class Authenticate : IAuthenticate
    {
        static  Logger LogX = Logger.GetLogger("Authenticate");

        /// <summary>
        /// Method to get the User Token for a authenticated user
        /// </summary>
        /// <returns></returns>
        public PluginCommon.AuthenticatedUser GetUserToken(string emit_token)
        {
            // emit_token is parsed with ToBool, and it only decides whether AuthorizationHeader is
            // filled in.
            bool emitAuthorizationHeader = emit_token.ToBool();

            AuthorizationContext authContext = OperationContext.Current.ServiceSecurityContext.AuthorizationContext;
            UserClaimSet userClaimSet = null;
            // The first UserClaimSet found is used; CustomAuthorizationPolicy.Evaluate is where
            // such a set is added to the context.
            foreach (ClaimSet claimSet in authContext.ClaimSets)
            {
                userClaimSet = claimSet as UserClaimSet;
                if (userClaimSet != null)
                    break;
            }

            if (userClaimSet == null)
                throw new SecurityTokenValidationException("Authentication token is invalid");

            UserPrincipal userPrincipal = userClaimSet.Principal;
            PluginCommon.AuthenticatedUser user = new PluginCommon.AuthenticatedUser();
            user.User = userPrincipal.User;
            user.ExpiryTime = getExpiryTime(user.User);

            // CustomAuthenticationManager decrypts the same setting to check the signature of
            // incoming ICSToken headers, so a token signed here verifies there.
            string key = EncryptionHelper.QuickDecrypt(Settings.Default.TokenSigningKey);

            user.HeaderSignature = user.GetSerializedClaimsSignature(Encoding.ASCII.GetBytes(key));

            if (emitAuthorizationHeader)
            {
                user.AuthorizationHeader = user.GetAuthorizationHeader();
            }
            return user;
        }

        public DateTime getExpiryTime()
        {
            return DateTime.UtcNow.Add(new TimeSpan(0, Settings.Default.TokenValidity, 0));
        }

        /// <summary>
        /// Network monitoring users, matched by type or by group name ignoring case, get a fixed
        /// duration instead of the configured one. The value is in minutes: with TokenValidity 30,
        /// a token issued at 10:00 UTC expires at 10:30 UTC.
        /// </summary>
        public DateTime getExpiryTime(PluginCommon.User user)
        {
            int tokenValidity = Settings.Default.TokenValidity;
            if (string.Compare(user.UserType, Constants.NetworkMonitoringUserType, true) == 0 ||
                string.Compare(user.UserType, Constants.NetworkMonitoringGroup, true) == 0)
            {
                tokenValidity = Constants.NetworkMonitoringUserExpiryDuration;

            }
            return DateTime.UtcNow.Add(new TimeSpan(0, tokenValidity, 0));
        }
    }
}

using System;
using System.DirectoryServices.AccountManagement;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Reflection;
using TracerX;
using PluginCommon;
using PluginCommon.Authentication;

namespace Melretro.CoreServices.Helpers
{
  /// <summary>
  /// These are static helpers for shaping WCF web responses and for checking whether accounts exist
  /// in a domain or on the local machine.
  /// </summary>
  internal static  class WebHelper
    {
        private static readonly Logger LogX = Logger.GetLogger("WebHelper");

        /// <summary>
        /// Method to Set the response  to forbidden
        /// </summary>
        public static void SendForbidden()
        {
            // WebOperationContext.Current is null outside a WCF web operation, so these methods
            // must run on a request thread.
            OutgoingWebResponseContext context = WebOperationContext.Current.OutgoingResponse;
            context.StatusCode = HttpStatusCode.Forbidden;
            // Only the status line is set; the response body is whatever the operation returns.
            context.StatusDescription = "You are not authorized.";
        }

        /// <summary>
        /// Method to Set the response to Unauthorized
        /// </summary>
        /// <param name="message">Message to be displayed</param>
        public static void SendUnauthorized( string message )
        {
            OutgoingWebResponseContext context = WebOperationContext.Current.OutgoingResponse;
            context.StatusCode = HttpStatusCode.Unauthorized;
            context.StatusDescription = message;
        }

        /// <summary>
        /// MEthod to get Userprincipal information
        /// </summary>
        public static PluginCommon.Authentication.UserPrincipal GetUserFromContext()
        {
            var sc = OperationContext.Current.ServiceSecurityContext;
            // A missing "Principal" entry throws rather than returning null. An entry of another
            // type yields null because of the as cast.
            return sc.AuthorizationContext.Properties[ "Principal" ] as PluginCommon.Authentication.UserPrincipal;
        }

        /// <summary>
        /// Method to retrieve the the Melretro.CoreServices product details
        /// </summary>
        public static Product GetCWFProduct()
        {
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            return RepositoryHelper.GetProduct( Common.Constants.CWF_PRODUCT_NAME, Common.Constants.CWF_INSTANCE_NAME, ver.ToString() );
        }



        /// <summary>
        /// Method to determine whether the User exists in the Domain or Machine
        /// </summary>
        /// <param name="username">User to be checked</param>
        /// <param name="domain">Domain where the user exists</param>
        /// <param name="identityType">Identity type(SamAccountname,Name)</param>
        /// <returns>True/ false</returns>
        public static bool doesUserExistInDomain(string username, string domain, IdentityType identityType)
        {
            bool exists = false;

            // Any lookup failure, such as an unreachable domain, is logged at info level and
            // reported as "does not exist". Callers cannot tell a failure apart from absence.
            try
            {
                using (var context = new PrincipalContext(ContextType.Domain, domain))
                {
                    // The found principal is disposed at once because only whether it exists
                    // matters.
                    using (System.DirectoryServices.AccountManagement.UserPrincipal usr = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity( context, identityType, username ))
                        if (usr != null)
                        {
                            exists = true;
                        }
                }
            }
            catch (Exception ex)
            {
                LogX.InfoCall( "Failed to get the User identity from the domain." + ex.Message);
            }

            return exists;
        }

        /// <summary>
        /// Method to gets the Useridentiy from local machine
        /// </summary>
        /// <param name="username">User details</param>
        /// <returns>True false</returns>
        public static bool doesUserExistInMachine(string username)
        {
            bool exists = false;

            try
            {
                using(PrincipalContext context = new PrincipalContext( ContextType.Machine ))
                {
                    using(var user = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity( context, IdentityType.Name, username ))
                        if (user != null)
                        {
                            exists = true;
                        }
                }
            }
            catch (Exception ex)
            {
                LogX.InfoCall("Failed to get the User identity from the current machine." + ex.Message);
            }


            return exists;
        }
        /// <summary>
        /// Method to display whether the user exists in the machine
        /// </summary>
        /// <param name="account">user</param>
        public static bool doesUserExist(string account)
        {
            bool exists = false;
            string[] tokens = account.Split( new char[]{'\\'}, 2, StringSplitOptions.RemoveEmptyEntries );

            // An account without a domain part returns here, so the machine check below never runs
            // for it.
            if (tokens.Length != 2)
            {
                return false;
            }

            LogX.InfoCall("Checking the user account in domain with SamAccountName details");
            // Lookups run in this order: domain by SamAccountName, then domain by Name, then the
            // local machine. The first match wins.
            exists = doesUserExistInDomain( tokens[ 1 ], tokens[ 0 ], IdentityType.SamAccountName );
            

            if (exists == false)
            {
                LogX.InfoCall("Checking the user account in domain with Name details");

                exists = doesUserExistInDomain( tokens[ 1 ], tokens[ 0 ], IdentityType.Name );
            }
            if (exists == false)
            {
                LogX.InfoCall("Checking the user account in machine context with Name details");
                // The machine lookup receives the full account string, including its domain
                // prefix.
                exists = doesUserExistInMachine( account );
            }
            return exists;
        }

        /// <summary>
        /// MEthod to Checks the whether the group identity exists in the domian.
        /// </summary>
        /// <param name="groupName">GroupName to be checked</param>
        /// <param name="domain">Domain where the user exists</param>
        /// <param name="identityType">Identity type(SamAccountname,Name)</param>
        public static bool doesGroupExistInDomain(string groupName, string domain, IdentityType identityType)
        {
            bool exists = false;

            try
            {
                using (var context = new PrincipalContext(ContextType.Domain, domain))
                {
                    using (GroupPrincipal grp = GroupPrincipal.FindByIdentity( context, identityType, groupName ))
                        if (grp != null)
                        {
                            exists = true;
                        }
                }
            }
            catch (Exception ex)
            {
                LogX.InfoCall("Failed to get the group identity from the domain." + ex.Message);
            }

            return exists;
        }

        /// <summary>
        /// METhod to Get the group from the current machine
        /// </summary>
        /// <param name="groupName">Group name to be checked</param>
        /// <returns>True /False</returns>
        public static bool doesGroupExistInMachine( string groupName )
        {
            bool exists = false;

            try
            {
                using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
                {
                    using (var group = GroupPrincipal.FindByIdentity( context, IdentityType.Name, groupName ))
                        if (group != null)
                        {
                            exists = true;
                        }
                }
            }
            catch (Exception ex)
            {
                LogX.InfoCall("Failed to get the group identity from the current machine." + ex.Message);
            }


            return exists;
        }

        /// <summary>
        /// Method to Check whether the groups exists in the domains or machines
        /// </summary>
        /// <param name="account">user to be checked</param>
        /// <returns>True/ False</returns>
        public static bool doesGroupExist(string account)
        {
            bool exists = false;
            // Groups use the same split and the same three-step lookup order as doesUserExist.
            string[] tokens = account.Split( new char[] {'\\'}, 2, StringSplitOptions.RemoveEmptyEntries );

            if (tokens.Length != 2)
            {
                return false;
            }

            LogX.InfoCall("Checking the group account in domain with SamAccountName details");
            exists = doesGroupExistInDomain( tokens[ 1 ], tokens[ 0 ], IdentityType.SamAccountName );

            if (exists == false)
            {
                LogX.InfoCall("Checking the group account in domain with Name details");
                exists = doesGroupExistInDomain( tokens[ 1 ], tokens[ 0 ], IdentityType.Name );
            }
            if (exists == false)
            {
                {
                    LogX.InfoCall("Checking the user account in machine context with Name details");
                    exists = doesGroupExistInMachine( account );
                }
            }
            return exists;
        }

        
    }
}

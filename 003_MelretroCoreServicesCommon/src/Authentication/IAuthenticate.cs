/*
 * Declares a WCF REST contract with one GET operation that reads emit_token from the query string
 * at the base address and returns an AuthenticatedUser as JSON.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using PluginCommon;

namespace Melretro.CoreServices.Common.Authentication
{
    [ServiceContract]
    public interface IAuthenticate
    {
        /// <summary>
        /// Authenticates and returns the authenticated user model
        /// </summary>
        [OperationContract(Action = "Authenticate", Name = "Authenticate")]
        [WebInvoke(Method = "GET", UriTemplate = "/?emit_token={emit_token}", ResponseFormat = WebMessageFormat.Json)]
        AuthenticatedUser GetUserToken(string emit_token);

    }
}

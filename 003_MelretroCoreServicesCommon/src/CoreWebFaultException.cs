using System.Net;
using System.ServiceModel.Web;

namespace Melretro.CoreServices.Common
{
    /// <summary>
    /// A fault that reaches the caller as the given HTTP status with the message as its body.
    /// </summary>
    public class CoreWebFaultException : WebFaultException<string>
    {
        public CoreWebFaultException(HttpStatusCode statusCode, string message)
            : base(message, statusCode)
        {
        }
    }
}

// Stand-in for System.ServiceModel.Web.WebFaultException and WebFaultException<T> of .NET's
// System.ServiceModel.Web, which Mono lacks. A service's error handler turns them into a reply with
// StatusCode (and, for WebFaultException<T>, Detail as the body).
using System.Net;

namespace System.ServiceModel.Web
{
    public class WebFaultException : FaultException
    {
        public WebFaultException(HttpStatusCode statusCode)
            : base(statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }

    public class WebFaultException<T> : FaultException<T>
    {
        public WebFaultException(T detail, HttpStatusCode statusCode)
            : base(detail, statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }
}

using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using TracerX;

namespace Melretro.CoreServices.Common.Diagnostics.Web
{
    /// <summary>
    /// Turns exceptions thrown by an endpoint's operations into JSON replies: a WebFaultException keeps its
    /// HTTP status (a WebFaultException&lt;T&gt; sends its detail as the body, a WebFaultException the status name),
    /// any other exception is logged and answered with 500 and its message.
    /// </summary>
    public class ErrorHandlerBehavior : IEndpointBehavior, IErrorHandler
    {
        static readonly Logger LogX = Logger.GetLogger("ErrorHandlerBehavior");

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            HttpStatusCode status = HttpStatusCode.InternalServerError;
            object detail = null;
            Type detailType = null;

            var faultType = error.GetType();
            while (faultType != null && !(faultType.IsGenericType && faultType.GetGenericTypeDefinition() == typeof(WebFaultException<>)))
                faultType = faultType.BaseType;

            if (faultType != null)
            {
                status = (HttpStatusCode)faultType.GetProperty("StatusCode").GetValue(error, null);
                detail = faultType.GetProperty("Detail").GetValue(error, null);
                detailType = faultType.GetGenericArguments()[0];
                LogX.InfoFormat("Answered {0} ({1}): {2}", (int)status, status, detail);
            }
            else if (error is WebFaultException)
            {
                // Sent with the status's name as its body: Mono's web encoder writes no reply for an empty one.
                status = ((WebFaultException)error).StatusCode;
                detail = status.ToString();
                detailType = typeof(string);
            }
            else
            {
                ExceptionLogger.Log(LogX, "Unhandled exception in a REST operation:", error);
                detail = error.Message;
                detailType = typeof(string);
            }

            fault = Message.CreateMessage(version, null, detail, new DataContractJsonSerializer(detailType));
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));

            var response = new HttpResponseMessageProperty { StatusCode = status };
            var outgoing = WebOperationContext.Current != null ? WebOperationContext.Current.OutgoingResponse : null;
            // A status description the operation set for this status (e.g. by WebHelper) is kept.
            response.StatusDescription = outgoing != null && outgoing.StatusCode == status && !string.IsNullOrEmpty(outgoing.StatusDescription)
                ? outgoing.StatusDescription
                : status.ToString();
            response.Headers[HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
            fault.Properties.Add(HttpResponseMessageProperty.Name, response);
        }
    }
}

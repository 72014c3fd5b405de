using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Melretro.CoreServices.Common.Diagnostics.Web
{
    /// <summary>
    /// WebHttpBehavior whose endpoints leave error replies to ErrorHandlerBehavior: the standard web error
    /// handler, which would replace the status and body ErrorHandlerBehavior gives, is not added.
    /// Under Mono, its endpoints read requests, select operations and answer unreadable requests as .NET does.
    /// </summary>
    public class WebHttpBehaviorEx : WebHttpBehavior
    {
        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public override void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            endpoint.Binding = EmptyBodyEncodingBindingElement.Wrap(endpoint.Binding);
            base.AddBindingParameters(endpoint, bindingParameters);
        }

        protected override WebHttpDispatchOperationSelector GetOperationSelector(ServiceEndpoint endpoint)
        {
            return new UriTemplateOperationSelector(endpoint);
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new RequestErrorFormatter(base.GetRequestDispatchFormatter(operationDescription, endpoint));
        }
    }
}

using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Melretro.CoreServices.Common.Diagnostics.Web
{
    /// <summary>
    /// WebHttpBehavior whose endpoints leave error replies to ErrorHandlerBehavior: the standard web error
    /// handler, which would replace the status and body ErrorHandlerBehavior gives, is not added.
    /// </summary>
    public class WebHttpBehaviorEx : WebHttpBehavior
    {
        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }
    }
}

// Stand-in for System.ServiceModel.ServiceAuthenticationManager, System.ServiceModel.Description.
// ServiceAuthenticationBehavior and ServiceHostBase.Authentication of .NET's System.ServiceModel, which Mono
// lacks, and for the per-request authorization that Mono's WCF leaves out. The behavior puts a message
// inspector on every endpoint of the host, which runs the manager's Authenticate on each request as it
// arrives; a manager returning null (or throwing) rejects the request: the operation is not invoked and the
// caller gets the status the manager set on the response (401 if it set none, the fault's status for a
// WebFaultException). A request let through is then authorized as .NET does when the host's Authorization
// (ServiceAuthorizationBehavior) names a ServiceAuthorizationManager: the policies authentication returned and
// the host's ExternalAuthorizationPolicies are evaluated into the request's ServiceSecurityContext
// (OperationContext.ServiceSecurityContext), then the manager's CheckAccess decides; false rejects the request
// with the status the manager set on the response (403 if it set none). (Authorization runs on the hosts whose
// Authentication is used, as every host that sets an authorization manager here does.)
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.IdentityModel.Policy;
using System.Net;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.Web;

namespace System.ServiceModel
{
    public class ServiceAuthenticationManager
    {
        public virtual ReadOnlyCollection<IAuthorizationPolicy> Authenticate(ReadOnlyCollection<IAuthorizationPolicy> authPolicy, Uri listenUri, ref Message message)
        {
            return authPolicy;
        }
    }

    public static class ServiceHostBaseAuthentication
    {
        extension(ServiceHostBase host)
        {
            /// <summary>The host's authentication behavior, added to its description on first use.</summary>
            public ServiceAuthenticationBehavior Authentication
            {
                get
                {
                    var behavior = host.Description.Behaviors.Find<ServiceAuthenticationBehavior>();
                    if (behavior == null)
                    {
                        behavior = new ServiceAuthenticationBehavior();
                        host.Description.Behaviors.Add(behavior);
                    }
                    return behavior;
                }
            }
        }
    }
}

namespace System.ServiceModel.Description
{
    public sealed class ServiceAuthenticationBehavior : IServiceBehavior
    {
        public ServiceAuthenticationManager ServiceAuthenticationManager { get; set; }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase cdb in serviceHostBase.ChannelDispatchers)
            {
                var channelDispatcher = cdb as ChannelDispatcher;
                if (channelDispatcher == null)
                    continue;
                foreach (EndpointDispatcher endpoint in channelDispatcher.Endpoints)
                    endpoint.DispatchRuntime.MessageInspectors.Add(new AuthenticationInspector(this, endpoint.EndpointAddress.Uri));
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (var endpoint in serviceDescription.Endpoints)
                foreach (var operation in endpoint.Contract.Operations)
                    if (operation.Behaviors.Find<RejectionBehavior>() == null)
                        operation.Behaviors.Add(new RejectionBehavior());
        }

        const string RejectionProperty = "ServiceAuthenticationBehavior.Rejection";
        const string PoliciesProperty = "AuthorizationPolicies";

        /// <summary>
        /// The fault rejecting a request: the status the code set on the response (else the given one), with
        /// the description it set (else the given message, else the status name) as the body.
        /// </summary>
        static Exception Rejection(HttpStatusCode status, string message)
        {
            var response = WebOperationContext.Current.OutgoingResponse;
            if ((int)response.StatusCode >= 400)
                status = response.StatusCode;
            string description = response.StatusCode == status && !string.IsNullOrEmpty(response.StatusDescription)
                ? response.StatusDescription : message ?? status.ToString();
            return new WebFaultException<string>(description, status);
        }

        /// <summary>
        /// Authorizes the current request as .NET's dispatcher does when the host names a ServiceAuthorizationManager.
        /// </summary>
        static void Authorize()
        {
            var context = OperationContext.Current;
            var authorization = context.Host.Description.Behaviors.Find<ServiceAuthorizationBehavior>();
            if (authorization == null || authorization.ServiceAuthorizationManager == null)
                return;
            var policies = new List<IAuthorizationPolicy>();
            object authenticated;
            if (context.IncomingMessageProperties.TryGetValue(PoliciesProperty, out authenticated))
                policies.AddRange((ReadOnlyCollection<IAuthorizationPolicy>)authenticated);
            if (authorization.ExternalAuthorizationPolicies != null)
                policies.AddRange(authorization.ExternalAuthorizationPolicies);
            try
            {
                var security = context.IncomingMessageProperties.Security ?? new SecurityMessageProperty();
                // Evaluating the policies builds the security context's AuthorizationContext (claims, "Principal").
                security.ServiceSecurityContext = new ServiceSecurityContext(policies.AsReadOnly());
                context.IncomingMessageProperties.Security = security;
                if (authorization.ServiceAuthorizationManager.CheckAccess(context))
                    return;
            }
            catch (FaultException ex)
            {
                throw new TargetInvocationException(ex);
            }
            throw new TargetInvocationException(Rejection(HttpStatusCode.Forbidden, "Access is denied."));
        }

        /// <summary>Rejects the current request as authentication or authorization decide (RejectingInvoker's checks).</summary>
        internal static void CheckAccess()
        {
            RejectingInvoker.Reject();
            Authorize();
        }

        sealed class AuthenticationInspector : IDispatchMessageInspector
        {
            readonly ServiceAuthenticationBehavior behavior;
            readonly Uri listenUri;

            public AuthenticationInspector(ServiceAuthenticationBehavior behavior, Uri listenUri)
            {
                this.behavior = behavior;
                this.listenUri = listenUri;
            }

            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                var manager = behavior.ServiceAuthenticationManager;
                if (manager == null)
                    return null;
                ReadOnlyCollection<IAuthorizationPolicy> policies;
                try
                {
                    policies = manager.Authenticate(new ReadOnlyCollection<IAuthorizationPolicy>(new IAuthorizationPolicy[0]), listenUri, ref request);
                }
                catch (FaultException ex)
                {
                    request.Properties[RejectionProperty] = ex;
                    return null;
                }
                catch (Exception ex)
                {
                    // Credentials that could not be checked (a failed logon, a malformed header) fail authentication.
                    request.Properties[RejectionProperty] = Rejection(HttpStatusCode.Unauthorized, ex.Message);
                    return null;
                }
                if (policies == null)
                {
                    request.Properties[RejectionProperty] = Rejection(HttpStatusCode.Unauthorized, null);
                    return null;
                }
                request.Properties[PoliciesProperty] = policies;
                return null;
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
            }
        }

        /// <summary>Runs an operation only when authentication and authorization let its request through.</summary>
        sealed class RejectionBehavior : IOperationBehavior
        {
            public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
            {
            }

            public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
            {
                dispatchOperation.Invoker = new RejectingInvoker(dispatchOperation.Invoker);
            }

            public void Validate(OperationDescription operationDescription)
            {
            }
        }

        sealed class RejectingInvoker : IOperationInvoker
        {
            readonly IOperationInvoker inner;

            public RejectingInvoker(IOperationInvoker inner)
            {
                this.inner = inner;
            }

            public bool IsSynchronous
            {
                get { return inner.IsSynchronous; }
            }

            public object[] AllocateInputs()
            {
                return inner.AllocateInputs();
            }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                CheckAccess();
                return inner.Invoke(instance, inputs, out outputs);
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                CheckAccess();
                return inner.InvokeBegin(instance, inputs, callback, state);
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                return inner.InvokeEnd(instance, out outputs, result);
            }

            /// <summary>
            /// Throws the rejection the way the dispatcher reports a failed operation (wrapped in a
            /// TargetInvocationException), so that the endpoint's error handlers answer the caller.
            /// </summary>
            internal static void Reject()
            {
                object rejection;
                var context = OperationContext.Current;
                if (context != null && context.IncomingMessageProperties.TryGetValue(RejectionProperty, out rejection))
                    throw new TargetInvocationException((Exception)rejection);
            }
        }
    }
}

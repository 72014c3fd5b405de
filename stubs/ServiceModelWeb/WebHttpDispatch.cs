// Stand-in for how .NET's web dispatcher selects operations and answers requests it can't read, where Mono's
// differs: Mono takes the first URI template in contract order, and a request whose query values or body can't be
// converted to the operation's parameters gets 200 with an empty body, the operation never running.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace System.ServiceModel.Dispatcher
{
    /// <summary>
    /// Selects an operation as .NET does where Mono's selector differs: an address matches a template with or
    /// without its trailing slash (POST .../RegisterProduct reaches the "" template of that endpoint), and of the
    /// templates an address matches, a literal segment wins over a variable one (/Products/IsAvailable over
    /// /Products/{productname}), then the template whose query values the request carries (/Users?account=x).
    /// Mono takes the first template in contract order instead.
    /// </summary>
    public sealed class UriTemplateOperationSelector : WebHttpDispatchOperationSelector
    {
        readonly Uri address;
        readonly List<Tuple<string, UriTemplate, string>> operations = new List<Tuple<string, UriTemplate, string>>();

        public UriTemplateOperationSelector(ServiceEndpoint endpoint) : base(endpoint)
        {
            address = endpoint.Address.Uri;
            foreach (var operation in endpoint.Contract.Operations)
            {
                var get = operation.Behaviors.Find<WebGetAttribute>();
                var invoke = operation.Behaviors.Find<WebInvokeAttribute>();
                string template = get != null ? get.UriTemplate : invoke != null ? invoke.UriTemplate : null;
                if (template != null)
                    operations.Add(Tuple.Create(get != null ? "GET" : invoke.Method ?? "POST", new UriTemplate(template), operation.Name));
            }
        }

        protected override string SelectOperation(ref Message message, out bool uriMatched)
        {
            var to = message.Headers.To;
            if (to != null && !to.AbsolutePath.EndsWith("/") && !operations.Any(o => o.Item2.Match(address, to) != null))
            {
                var slashed = new UriBuilder(to);
                slashed.Path += "/";
                if (operations.Any(o => o.Item2.Match(address, slashed.Uri) != null))
                    message.Headers.To = to = slashed.Uri;
            }
            string name = base.SelectOperation(ref message, out uriMatched);
            object property;
            var request = message.Properties.TryGetValue(HttpRequestMessageProperty.Name, out property) ? (HttpRequestMessageProperty)property : null;
            if (!uriMatched || request == null)
                return name;
            var query = to.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('='))
                .GroupBy(p => Uri.UnescapeDataString(p[0])).ToDictionary(g => g.Key, g => g.First().Length > 1 ? Uri.UnescapeDataString(g.First()[1]) : "");
            var best = operations.Where(o => o.Item1 == request.Method && o.Item2.Match(address, to) != null)
                .OrderBy(o => PathKey(o.Item2.ToString()), StringComparer.Ordinal)
                .ThenBy(o => QueryKeys(o.Item2.ToString()).Count(k => !query.ContainsKey(k.Key) || (k.Value != null && k.Value != query[k.Key])))
                .ThenByDescending(o => QueryKeys(o.Item2.ToString()).Count())
                .FirstOrDefault();
            return best != null ? best.Item3 : name;
        }

        /// <summary>One character a path segment: '0' for a literal, '1' for a variable, so literals sort first.</summary>
        static string PathKey(string template)
        {
            return new string(template.Split('?')[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Contains("{") ? '1' : '0').ToArray());
        }

        /// <summary>The query names of a template with their literal values (null for a variable).</summary>
        static IEnumerable<KeyValuePair<string, string>> QueryKeys(string template)
        {
            int q = template.IndexOf('?');
            if (q < 0)
                return new KeyValuePair<string, string>[0];
            return template.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('='))
                .Select(p => new KeyValuePair<string, string>(p[0], p.Length > 1 && !p[1].StartsWith("{") ? p[1] : null));
        }
    }

    /// <summary>
    /// A request formatter that answers a request it can't read with 400 and the reason, as .NET does, once
    /// authentication and authorization have let the request through.
    /// </summary>
    public sealed class RequestErrorFormatter : IDispatchMessageFormatter
    {
        internal const string ReadFailureProperty = "RequestErrorFormatter.ReadFailure";
        readonly IDispatchMessageFormatter inner;

        public RequestErrorFormatter(IDispatchMessageFormatter inner)
        {
            this.inner = inner;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            object failure;
            try
            {
                if (!message.Properties.TryGetValue(ReadFailureProperty, out failure))
                {
                    inner.DeserializeRequest(message, parameters);
                    return;
                }
            }
            catch (Exception ex)
            {
                failure = ex;
            }
            ServiceAuthenticationBehavior.CheckAccess();
            // Thrown the way the dispatcher reports a failed operation, so that the endpoint's error handlers answer.
            throw new TargetInvocationException(new WebFaultException<string>(
                "The request could not be read: " + ((Exception)failure).Message, HttpStatusCode.BadRequest));
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return inner.SerializeReply(messageVersion, parameters, result);
        }
    }
}

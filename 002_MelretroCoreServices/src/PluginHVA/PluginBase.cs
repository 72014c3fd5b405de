using System;
using System.Collections.Generic;
using System.Linq;
using PluginHVA.PipelineSegments;

namespace PluginHVA.AddInSideAdapters
{
    /// <summary>
    /// Base of an add-in's side of IPlugin: keeps the host's callbacks and the addresses of the product
    /// instances it serves; the add-in starts and stops its own REST service for an instance. Shutting the
    /// add-in down (AddInController.Shutdown disposes it) stops the REST services it still runs.
    /// </summary>
    public abstract class PluginBase : IPlugin, IDisposable
    {
        private readonly Dictionary<string, string> started = new Dictionary<string, string>();

        protected HostObject Host { get; private set; }

        public void Initialize(HostObject host)
        {
            Host = host;
        }

        public void StartREST(string productId, string url)
        {
            StopREST(productId);
            StartService(productId, url);
            started[productId] = url;
        }

        public void StopREST(string productId)
        {
            if (started.Remove(productId))
                StopService(productId);
        }

        public void Dispose()
        {
            foreach (var productId in started.Keys.ToList())
                StopREST(productId);
        }

        protected abstract void StartService(string productId, string url);

        protected abstract void StopService(string productId);
    }
}

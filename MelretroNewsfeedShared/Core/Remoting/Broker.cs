using System;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Melretro.Newsfeed.Shared.Interface;

namespace Melretro.Newsfeed.Core.Remoting
{
    /// <summary>
    /// Reaches the services of the Newsfeed platform over .NET Remoting (TCP). The platform publishes
    /// each service at &lt;endpoint&gt;/&lt;service interface's full name&gt;, e.g.
    /// tcp://host:5167/Melretro.Newsfeed.Shared.Interface.IPulseRemotingService.
    /// </summary>
    public static class Broker
    {
        private const int ConnectTimeoutMilliseconds = 5000;
        private static readonly object channelLock = new object();

        /// <summary>
        /// A proxy for the service T at the endpoint (e.g. "tcp://127.0.0.1:5167"). Throws a
        /// BrokerException when nothing answers at the endpoint.
        /// </summary>
        public static T GetServiceReference<T>(string endpoint) where T : IServiceBase
        {
            if (String.IsNullOrEmpty(endpoint))
                throw new BrokerException("No Newsfeed service endpoint is set.", null);

            Uri uri;
            try
            {
                uri = new Uri(endpoint);
            }
            catch (UriFormatException ex)
            {
                throw new BrokerException(String.Format("'{0}' is not a Newsfeed service endpoint.", endpoint), ex);
            }

            EnsureChannel();
            TestConnection(uri);
            return (T)Activator.GetObject(typeof(T), endpoint.TrimEnd('/') + "/" + typeof(T).FullName);
        }

        private static void EnsureChannel()
        {
            lock (channelLock)
            {
                // A client may already have a TCP channel of its own; one is enough.
                if (ChannelServices.GetChannel("tcp") == null)
                    ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            }
        }

        private static void TestConnection(Uri uri)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    IAsyncResult connecting = client.BeginConnect(uri.Host, uri.Port, null, null);
                    if (!connecting.AsyncWaitHandle.WaitOne(ConnectTimeoutMilliseconds))
                        throw new SocketException((int)SocketError.TimedOut);
                    client.EndConnect(connecting);
                }
            }
            catch (SocketException ex)
            {
                throw new BrokerException(String.Format("The Newsfeed service at '{0}' cannot be reached: {1}", uri, ex.Message), ex);
            }
        }
    }
}

/*
 * Starts the service through CoreServicesHost with security disabled and checks what its /Version
 * and /Status endpoints answer and what it logs. The first test puts a TCP Relay between the
 * service and PostgreSQL's port 5432, then disposes the relay so the repository becomes
 * unreachable while the service keeps running. The second test deletes user 2 and restarts the
 * service, then checks only the log written after that point.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Melretro.CoreServices.Tests
{
    /// <summary>
    /// C1: the service started as its users start it (mono-service on the built executable), asked for its
    /// version and status while its repository (PostgreSQL, reached through a relay the test can cut) is
    /// reachable and after it has become unreachable.
    /// </summary>
    public class ServiceStatusTests
    {
        const int ServicePort = 15320;
        const int RelayPort = 15321;
        const string Database = "melretro_h1_c1test";

        [Fact]
        public void VersionAndStatusFollowTheRepository()
        {
            // With EnableSecurity on, the code's authorization refuses anonymous calls (403), /Version and /Status too.
            using (var relay = new Relay(RelayPort, 5432))
            using (var service = new CoreServicesHost(ServicePort, Database, new Dictionary<string, string> { { "EnableSecurity", "False" } }, RelayPort))
            {
                string version = service.Get("/Version");
                Assert.Matches("^\"\\d+\\.\\d+\\.\\d+\\.\\d+\"$", version);
                // The comparison is exact, so any change in the serializer's property order or
                // spacing fails it.
                Assert.Equal("{\"CanRun\":true,\"ServiceStatuses\":[],\"Version\":" + version + "}", service.Get("/Status"));

                // Stopping the listener refuses new connections to RelayPort, and closing every
                // relayed socket breaks the ones the service already holds.
                relay.Dispose();
                string status = service.Get("/Status");
                Assert.Contains("\"CanRun\":false", status);
                Assert.Contains("\"State\":3", status); // ServiceState.RepositoryUnavailable
                Assert.Equal(version, service.Get("/Version"));

                Assert.Contains("Registered the core product", service.Log);
            }
        }

        [Fact]
        public void AStartWhoseInitializationFailsLogsWhyAndStopsCleanly()
        {
            using (var service = new CoreServicesHost(15322, "melretro_h16_c1init", new Dictionary<string, string> { { "EnableSecurity", "False" } }))
            {
                // Without the ServiceUser (a user like the others) the next start can't register the core product.
                Assert.Equal(HttpStatusCode.OK, service.Send("DELETE", "/Users/2").Status);
                // Only log text written after this offset is examined, so messages from the first
                // start can't satisfy or fail the checks.
                int start = service.Log.Length;
                service.Restart("Leaving Run");
                Assert.Contains("Run cancelled due to exception: ", service.Log.Substring(start));
                service.Terminate();
                Assert.DoesNotContain("Failed to start service!", service.Log.Substring(start));
            }
        }

        /// <summary>Relays TCP connections from one local port to another until disposed, then drops them all.</summary>
        sealed class Relay : IDisposable
        {
            /// <summary>
            /// Holds both sockets of every relayed pair; Accept adds to it on a pool thread while
            /// Dispose closes from the test's thread, hence the lock on it.
            /// </summary>
            readonly TcpListener listener;
            readonly int target;
            readonly List<TcpClient> open = new List<TcpClient>();
            volatile bool stopped;

            public Relay(int port, int target)
            {
                this.target = target;
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                // The accept loop runs in the background; its task is not awaited.
                Task.Run(Accept);
            }

            async Task Accept()
            {
                while (!stopped)
                {
                    TcpClient client;
                    try
                    {
                        client = await listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        // AcceptTcpClientAsync throws once Dispose has stopped the listener, which
                        // ends the loop.
                        return;
                    }
                    var server = new TcpClient();
                    await server.ConnectAsync(IPAddress.Loopback, target);
                    lock (open)
                    {
                        open.Add(client);
                        open.Add(server);
                    }
                    // One pump per direction copies bytes until either side closes; the tasks are
                    // deliberately discarded.
                    _ = Pump(client, server);
                    _ = Pump(server, client);
                }
            }

            static async Task Pump(TcpClient from, TcpClient to)
            {
                var buffer = new byte[65536];
                try
                {
                    int read;
                    while ((read = await from.GetStream().ReadAsync(buffer, 0, buffer.Length)) > 0)
                        await to.GetStream().WriteAsync(buffer, 0, read);
                }
                catch (Exception)
                {
                }
                // Closing both sockets makes the opposite pump's read fail as well, so both pumps
                // of a pair end together.
                from.Close();
                to.Close();
            }

            public void Dispose()
            {
                // The test disposes the relay itself and the using block disposes it again; the
                // flag makes the second call do nothing.
                if (stopped)
                    return;
                stopped = true;
                listener.Stop();
                lock (open)
                    foreach (var client in open)
                        client.Close();
            }
        }
    }
}

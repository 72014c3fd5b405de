using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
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
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));

        [Fact]
        public void VersionAndStatusFollowTheRepository()
        {
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres;Pooling=false"))
            {
                admin.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS " + Database, admin).ExecuteNonQuery();
            }

            string dir = CopyService();
            using (var relay = new Relay(RelayPort, 5432))
            using (var service = Start(dir))
            {
                string version = WaitFor("/Version");
                Assert.Matches("^\"\\d+\\.\\d+\\.\\d+\\.\\d+\"$", version);
                Assert.Equal("{\"CanRun\":true,\"ServiceStatuses\":[],\"Version\":" + version + "}", Get("/Status"));

                relay.Dispose();
                string status = Get("/Status");
                Assert.Contains("\"CanRun\":false", status);
                Assert.Contains("\"State\":3", status); // ServiceState.RepositoryUnavailable
                Assert.Equal(version, Get("/Version"));

                string log = File.ReadAllText(Path.Combine(dir, "Logs", "Melretro.CoreServices.log"));
                Assert.Contains("Registered the core product", log);
            }
        }

        static string CopyService()
        {
            string built = Path.Combine(Root, "002_MelretroCoreServices", "bin",
                new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48");
            string dir = Path.Combine(Path.GetTempPath(), "melretro_h1_c1test_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(built))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            string config = Path.Combine(dir, "Melretro.CoreServices.exe.config");
            string text = File.ReadAllText(config);
            text = Regex.Replace(text, "(name=\"ServicePort\" serializeAs=\"String\">\\s*<value>)\\d+", "${1}" + ServicePort);
            text = text.Replace("Port=5432", "Port=" + RelayPort);
            File.WriteAllText(config, text);
            return dir;
        }

        static RunningService Start(string dir)
        {
            var info = new ProcessStartInfo("mono-service",
                string.Format("--no-daemon -l:{0}/service.lock -d:{0} Melretro.CoreServices.exe DATABASE:{1}", dir, Database))
            {
                UseShellExecute = false,
                WorkingDirectory = dir,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return new RunningService(process, dir);
        }

        static string WaitFor(string path)
        {
            var until = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                try
                {
                    return Get(path);
                }
                catch (WebException) when (DateTime.UtcNow < until)
                {
                    Thread.Sleep(500);
                }
            }
        }

        static string Get(string path)
        {
            var request = WebRequest.CreateHttp("http://127.0.0.1:" + ServicePort + path);
            request.Timeout = 30000;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>Kills the service process and removes its folder when the test's using block ends.</summary>
        sealed class RunningService : IDisposable
        {
            readonly Process process;
            readonly string dir;

            public RunningService(Process process, string dir)
            {
                this.process = process;
                this.dir = dir;
            }

            public void Dispose()
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit(10000);
                process.Dispose();
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        /// <summary>Relays TCP connections from one local port to another until disposed, then drops them all.</summary>
        sealed class Relay : IDisposable
        {
            readonly TcpListener listener;
            readonly int target;
            readonly List<TcpClient> open = new List<TcpClient>();
            volatile bool stopped;

            public Relay(int port, int target)
            {
                this.target = target;
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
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
                        return;
                    }
                    var server = new TcpClient();
                    await server.ConnectAsync(IPAddress.Loopback, target);
                    lock (open)
                    {
                        open.Add(client);
                        open.Add(server);
                    }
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
                from.Close();
                to.Close();
            }

            public void Dispose()
            {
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

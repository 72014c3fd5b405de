/*
 * Runs the built service as a separate mono-service process for end-to-end tests, and reaches it
 * over HTTP and PostgreSQL. The constructor checks that the port is free, drops any leftover
 * database of the same name, copies the build output into a fresh temporary folder and rewrites
 * the copied configuration. It then starts the process and blocks until the service answers and
 * its log shows startup done. Send and Get make requests against BaseUrl, Sql reads the service's
 * database directly, and Restart and Terminate stop the service with SIGTERM. Dispose kills the
 * process, deletes the folder and drops the database; LocalAccount adds and removes machine
 * accounts with useradd, chpasswd and userdel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace Melretro.CoreServices.Tests
{
    /// <summary>
    /// Core Services started as its users start it: the built output copied to a folder of its own, its
    /// configuration pointed at the given port (and repository port) with the given settings overridden, run by
    /// mono-service on a fresh database. Dispose stops it, removes the folder and drops the database.
    /// </summary>
    public sealed class CoreServicesHost : IDisposable
    {
        /// <summary>
        /// The test output folder five levels up; the service's build output is looked for under
        /// this root.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));

        Process process;
        public readonly int Port;
        public readonly string Database;
        public readonly string Dir;

        public CoreServicesHost(int port, string database, IDictionary<string, string> settings = null, int repositoryPort = 5432)
        {
            Port = port;
            Database = database;
            // A successful connect means something already listens on the port. A refused connect
            // throws SocketException, which is swallowed, leaving Connected false.
            using (var probe = new System.Net.Sockets.TcpClient())
            {
                try { probe.Connect(IPAddress.Loopback, port); } catch (System.Net.Sockets.SocketException) { }
                if (probe.Connected)
                    throw new InvalidOperationException("Port " + port + " is in use (a service left running by an interrupted run?)");
            }
            // Drops a same-named database left by an earlier run so the service starts on an empty
            // one.
            DropDatabase(database);
            // The GUID suffix keeps the folder new even when the same database name is used again.
            Dir = Path.Combine(Path.GetTempPath(), database + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // The name of the test output folder's parent picks the matching build folder of the
            // service, under its net48 output.
            string built = Path.Combine(Root, "002_MelretroCoreServices", "bin",
                new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48");
            foreach (var file in Directory.GetFiles(built))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));

            // Copies the caller's settings so the dictionary passed in is left untouched.
            // ServicePort always follows port, and WebApplicationRestartPort defaults to the next
            // port unless the caller set it, e.g. 15380 gives 15381.
            var all = new Dictionary<string, string>(settings ?? new Dictionary<string, string>());
            all["ServicePort"] = port.ToString();
            if (!all.ContainsKey("WebApplicationRestartPort"))
                all["WebApplicationRestartPort"] = (port + 1).ToString();
            string config = Path.Combine(Dir, "Melretro.CoreServices.exe.config");
            // Every occurrence of Port=5432 in the copied configuration is pointed at
            // repositoryPort; with the default of 5432 the text stays as it was.
            string text = File.ReadAllText(config).Replace("Port=5432", "Port=" + repositoryPort);
            // For each setting, the pattern finds that setting's element and replaces the value
            // element after it, whether self-closing or holding text, with the HTML-encoded new
            // value. A setting name absent from the file changes nothing.
            foreach (var setting in all)
                text = Regex.Replace(text, "(<setting name=\"" + setting.Key + "\" serializeAs=\"String\">\\s*)<value(?: />|>[^<]*</value>)",
                    m => m.Groups[1].Value + "<value>" + WebUtility.HtmlEncode(setting.Value) + "</value>");
            File.WriteAllText(config, text);
            Start();
            // Should the runner exit without disposing the fixture that holds this host, the service still stops.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Stop();
            // Blocks for up to 90 seconds, polling twice a second.
            WaitUntilStarted();
        }

        /// <summary>
        /// Runs mono-service in the foreground, with its lock file and working directory in the
        /// host folder. The database name is passed to the service as a DATABASE: argument.
        /// </summary>
        void Start()
        {
            var info = new ProcessStartInfo("mono-service",
                string.Format("--no-daemon -l:{0}/service.lock -d:{0} Melretro.CoreServices.exe DATABASE:{1}", Dir, Database))
            {
                UseShellExecute = false,
                WorkingDirectory = Dir,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            process = Process.Start(info);
            // Output and error are redirected and drained asynchronously with empty handlers, so
            // the child never blocks on a full pipe. Log reads the service's log file, not its
            // console.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>
        /// Stops the service as its users do (SIGTERM: mono-service runs OnStop) and starts it again on the same
        /// database; waits until the new run's log holds the given text.
        /// </summary>
        public void Restart(string logged)
        {
            Terminate();
            process.Dispose();
            // Only text past this offset counts, so a line the earlier run already logged can't
            // end the wait.
            int start = Log.Length;
            Start();
            // Polls every 500 ms for up to 90 seconds. An early exit of the new process ends the
            // wait at once, and the exception carries the new run's log text.
            for (var until = DateTime.UtcNow.AddSeconds(90); !Log.Substring(start).Contains(logged); Thread.Sleep(500))
                if (process.HasExited || DateTime.UtcNow >= until)
                    throw new TimeoutException("Core Services did not log \"" + logged + "\": " + Log.Substring(start));
        }

        /// <summary>Stops the service as its users do (SIGTERM) and waits until it has exited.</summary>
        public void Terminate()
        {
            // The kill command itself is waited on first, so the signal has been sent before the
            // 60-second wait for the service to exit starts.
            using (var kill = Process.Start("kill", "-TERM " + process.Id))
                kill.WaitForExit();
            if (!process.WaitForExit(60000))
                throw new TimeoutException("Core Services did not stop: " + Log);
        }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>Runs SQL on the service's repository, with the values as @p0, @p1...; the first column of its rows.</summary>
        public int[] Sql(string sql, params object[] values)
        {
            // Uses fixed postgres credentials, not the PGUSER variables, with one unpooled
            // connection per call.
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Password=postgres;Pooling=false;Database=" + Database))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                connection.Open();
                var ids = new List<int>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        ids.Add(reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0)));
                return ids.ToArray();
            }
        }

        public string Log
        {
            get
            {
                // Opened with ReadWrite and Delete sharing so it can be read while the running
                // service holds the file open. Each call rereads the whole file, and throws if the
                // service hasn't created it yet.
                string file = Path.Combine(Dir, "Logs", "Melretro.CoreServices.log");
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>Waits until the hosts answer (with any status) and the initial users are registered.</summary>
        void WaitUntilStarted()
        {
            var until = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                // A process that exits during startup fails at once with its exit code instead of
                // waiting out the deadline.
                if (process.HasExited)
                    throw new InvalidOperationException("Core Services exited with code " + process.ExitCode);
                // Any status from /Version counts as answering, since Send returns error replies
                // instead of throwing. The filter swallows failures such as a refused connection
                // or a missing log file only while time remains, so a failure after the deadline
                // escapes as it is.
                try
                {
                    Send("GET", "/Version");
                    if (Log.Contains("Registered the core product"))
                        return;
                }
                catch (Exception) when (DateTime.UtcNow < until)
                {
                }
                if (DateTime.UtcNow >= until)
                    throw new TimeoutException("Core Services did not start: " + Log);
                Thread.Sleep(500);
            }
        }

        /// <summary>Sends a request and returns the reply's status and body (error statuses included).</summary>
        public (HttpStatusCode Status, string Body) Send(string method, string path, string body = null,
            string authorization = null, string contentType = "application/json")
        {
            // Each call builds a new request with a 30-second timeout.
            var request = WebRequest.CreateHttp(BaseUrl + path);
            request.Method = method;
            request.Timeout = 30000;
            if (authorization != null)
                request.Headers[HttpRequestHeader.Authorization] = authorization;
            // A body is sent UTF-8 encoded with the given content type. A non-GET request without
            // a body gets an explicit zero content length.
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType;
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            else if (method != "GET")
                request.ContentLength = 0;
            HttpWebResponse response;
            // Error statuses arrive as a WebException with a response attached, and those replies
            // are read like successes. Failures with no response, such as a refused connection,
            // still throw.
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return (response.StatusCode, reader.ReadToEnd());
        }

        /// <summary>A GET that must succeed; returns the body.</summary>
        public string Get(string path, string authorization = null)
        {
            // Any status other than 200 becomes a WebException carrying the path, the numeric
            // status and the body.
            var reply = Send("GET", path, null, authorization);
            if (reply.Status != HttpStatusCode.OK)
                throw new WebException(path + ": " + (int)reply.Status + " " + reply.Body);
            return reply.Body;
        }

        /// <summary>
        /// Static, so a database can be dropped without a running host; it connects to the postgres
        /// database on port 5432 whatever repositoryPort the host was given.
        /// </summary>
        public static void DropDatabase(string database)
        {
            NpgsqlConnection.ClearAllPools();
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres;Pooling=false"))
            {
                admin.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS \"" + database + "\" WITH (FORCE)", admin).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reached from Dispose and from the process-exit and unload handlers, so it can run more
        /// than once. The catch absorbs errors from a process that is already disposed or gone.
        /// </summary>
        void Stop()
        {
            try
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit(10000);
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            Stop();
            process.Dispose();
            // An IOException while deleting the folder is ignored, so the database is still
            // dropped.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
            DropDatabase(Database);
        }
    }

    /// <summary>Machine accounts for the tests that sign in with Basic; test classes run in parallel, so each
    /// command is tried again while another holds the account files' lock (exit code 1 or 10).</summary>
    public static class LocalAccount
    {
        public static void Add(string name, string password)
        {
            // Adds the account with no home directory, no group of its own name and a nologin
            // shell. chpasswd then reads name:password from standard input.
            Run("useradd", "-M -N -s /usr/sbin/nologin " + name);
            Run("chpasswd", "", name + ":" + password);
        }

        public static void Remove(string name)
        {
            Run("userdel", name);
        }

        static void Run(string file, string arguments, string input = null)
        {
            // Up to 40 attempts, 250 ms apart. Any exit code other than 1 or 10 ends the loop,
            // success or not, and after the last attempt the method returns without raising
            // anything.
            for (int attempt = 0; attempt < 40; attempt++, Thread.Sleep(250))
                using (var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true }))
                {
                    if (input != null)
                        process.StandardInput.WriteLine(input);
                    // Standard input is closed even when there is no input, so the command sees
                    // end of input. Standard error is read to the end before WaitForExit so a full
                    // pipe can't stall the child.
                    process.StandardInput.Close();
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 1 && process.ExitCode != 10)
                        return;
                }
        }
    }
}

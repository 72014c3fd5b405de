/*
 * Prepares and connects to the PostgreSQL repository database. Initialize stores the host and
 * database, then calls CreateOrUpgrade in a retry loop; that method creates the database through
 * the maintenance database if it is missing, and runs the embedded Schema.sql when the stored
 * schema version is absent or older. Every connection is made by Open, which builds the connection
 * string from config, environment variables and the stored host and database. On a failed open,
 * Open clears all pools and sets the status to RepositoryUnavailable. The volatile _status and
 * _initialized fields are also updated by OpenConnection and f_GetRepositoryVersion, and
 * CheckConfigured rejects calls made before Initialize has set a database name.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using Npgsql;
using TracerX;

namespace Melretro.CoreServices.Repository
{
    /// <summary>
    /// Owns the connection to the repository database (PostgreSQL): creates the database and its
    /// schema (Schema.sql, shipped beside this file) or upgrades an older schema, tracks how the
    /// repository was last found, and opens connections for RepositoryHelper.
    /// The server and database come from the RepositoryHost / RepositoryDatabase settings; the
    /// rest of the connection (port, user name, password) from the "Repository" entry of the
    /// config file's connectionStrings, else from the PGUSER / PGPASSWORD environment variables.
    /// </summary>
    public static class RepositoryManager
    {
        private static readonly Logger LogX = Logger.GetLogger("RepositoryManager");

        /// <summary>Schema version written by this service (see Schema.sql).</summary>
        public const string SchemaVersion = "1.0";

        /// <summary>
        /// Connected to when checking pg_database and issuing CREATE DATABASE, because the
        /// repository database itself may not exist yet.
        /// </summary>
        private const string MaintenanceDatabase = "postgres";
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Guards _initializing so that only one Initialize runs at a time; a concurrent second
        /// call fails at once rather than waiting.
        /// </summary>
        private static readonly object InitLock = new object();

        private static bool _initializing;
        private static string _host;
        private static string _database;
        /// <summary>
        /// Volatile because other threads read the status and readiness without a lock while
        /// Initialize changes them; the status reads as unavailable until the first attempt.
        /// </summary>
        private static volatile RepositoryConnectionStatus _status = RepositoryConnectionStatus.RepositoryUnavailable;
        private static volatile bool _initialized;

        /// <summary>How the repository was found by the last initialization or connection attempt.</summary>
        public static RepositoryConnectionStatus RepositoryConnectionStatus
        {
            get { return _status; }
        }

        /// <summary>True once the repository database and its schema are ready.</summary>
        public static bool Initialized
        {
            get { return _initialized; }
        }

        /// <summary>
        /// Creates the repository database if it is missing, creates or upgrades its schema.
        /// When waitForRepository is set, an unreachable server is retried until it answers or
        /// the token is cancelled; otherwise the first failure is thrown.
        /// </summary>
        public static void Initialize(string host, string database, CancellationToken cancellationToken, bool waitForRepository)
        {
            lock (InitLock)
            {
                if (_initializing)
                {
                    throw new RepositoryConnectionException(RepositoryConnectionStatus.AlreadyInitializing, "The repository is already being initialized.");
                }
                _initializing = true;
            }
            try
            {
                // Host and database are set before the first attempt because Open and
                // CheckConfigured read them; clearing _initialized makes callers see the
                // repository as not ready during a re-initialization.
                _host = host;
                _database = database;
                _initialized = false;
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // AlreadyInitializing also serves as the in-progress status while an attempt
                    // runs.
                    _status = RepositoryConnectionStatus.AlreadyInitializing;
                    try
                    {
                        CreateOrUpgrade();
                        _initialized = true;
                        _status = RepositoryConnectionStatus.Connected;
                        LogX.InfoFormat("Repository {0} on {1} is ready (schema version {2}).", database, host, SchemaVersion);
                        return;
                    }
                    catch (RepositoryConnectionException ex)
                    {
                        _status = ex.ErrorStatus;
                        // IncompatibleVersion is never retried, since waiting can't make a newer
                        // schema older; other connection failures are retried only when
                        // waitForRepository is set.
                        if (!waitForRepository || ex.ErrorStatus == RepositoryConnectionStatus.IncompatibleVersion)
                        {
                            throw;
                        }
                        LogX.ErrorFormat("Repository {0} on {1} is not available ({2}); retrying in {3} seconds.", database, host, ex.Message, RetryInterval.TotalSeconds);
                    }
                    catch (Exception ex)
                    {
                        // Other errors, such as a failing schema script or a missing Schema.sql
                        // resource, are wrapped as RepositoryUnavailable when not waiting.
                        _status = RepositoryConnectionStatus.RepositoryUnavailable;
                        if (!waitForRepository)
                        {
                            throw new RepositoryConnectionException(RepositoryConnectionStatus.RepositoryUnavailable, "The repository could not be initialized: " + ex.Message, ex);
                        }
                        LogX.ErrorFormat("Repository {0} on {1} could not be initialized ({2}); retrying in {3} seconds.", database, host, ex.Message, RetryInterval.TotalSeconds);
                    }
                    // Waits five seconds but wakes as soon as the token is cancelled; the next
                    // pass then throws OperationCanceledException from
                    // ThrowIfCancellationRequested.
                    cancellationToken.WaitHandle.WaitOne(RetryInterval);
                }
            }
            finally
            {
                lock (InitLock)
                {
                    // Cleared in finally so that a later Initialize can run after success, failure
                    // or cancellation.
                    _initializing = false;
                }
            }
        }

        /// <summary>
        /// Asks the database server for the state of the repository database.
        /// Returns null when the server has no such database; throws when the server can't be reached.
        /// </summary>
        public static DatabaseState GetRepositoryDatabaseState(int timeoutSeconds)
        {
            CheckConfigured();
            // Uses an unpooled connection to the maintenance database, because the repository
            // database may be missing or closed to connections.
            using (var connection = Open(MaintenanceDatabase, timeoutSeconds, false))
            using (var command = new NpgsqlCommand("SELECT datallowconn FROM pg_database WHERE datname = @name", connection))
            {
                command.Parameters.AddWithValue("name", _database);
                // Npgsql treats a command timeout of 0 as no limit, so the floor of 1 keeps a zero
                // or negative argument bounded.
                command.CommandTimeout = Math.Max(1, timeoutSeconds);
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                    // datallowconn false means the database exists but refuses connections, which
                    // is reported as OFFLINE.
                    bool online = reader.GetBoolean(0);
                    return new DatabaseState
                    {
                        Online = online,
                        StateDescription = online ? "ONLINE" : "OFFLINE (not accepting connections)"
                    };
                }
            }
        }

        /// <summary>Opens a connection to the repository database, waiting at most the given time.</summary>
        public static NpgsqlConnection OpenConnection(TimeSpan timeout)
        {
            CheckConfigured();
            // Fractional seconds round up, so a timeout of 1.2 s becomes 2 s.
            var connection = Open(_database, (int)Math.Ceiling(timeout.TotalSeconds), true);
            // A successful open sets Connected only after initialization, and never overwrites an
            // IncompatibleVersion left by f_GetRepositoryVersion.
            if (_initialized && _status != RepositoryConnectionStatus.IncompatibleVersion)
            {
                _status = RepositoryConnectionStatus.Connected;
            }
            return connection;
        }

        /// <summary>Opens a connection to the repository database with the default timeout.</summary>
        internal static NpgsqlConnection OpenConnection()
        {
            return OpenConnection(TimeSpan.FromSeconds(15));
        }

        /// <summary>Reads the schema version stored in the repository (function f_GetRepositoryVersion).</summary>
        public static string f_GetRepositoryVersion()
        {
            using (var connection = OpenConnection())
            using (var command = new NpgsqlCommand("SELECT f_GetRepositoryVersion()", connection))
            {
                string version = command.ExecuteScalar() as string;
                // Versions are compared as parsed Version values, so "1.0.0" differs from "1.0"; a
                // string that isn't a version makes new Version throw.
                if (version == null || new Version(version) != new Version(SchemaVersion))
                {
                    _status = RepositoryConnectionStatus.IncompatibleVersion;
                }
                else if (_initialized)
                {
                    _status = RepositoryConnectionStatus.Connected;
                }
                return version;
            }
        }

        private static void CheckConfigured()
        {
            if (string.IsNullOrEmpty(_database))
            {
                throw new RepositoryConnectionException(RepositoryConnectionStatus.RepositoryUnavailable, "The repository has not been initialized.");
            }
        }

        private static NpgsqlConnection Open(string database, int timeoutSeconds, bool pooling)
        {
            var builder = new NpgsqlConnectionStringBuilder();
            // The config entry supplies the base settings, such as port, user name and password,
            // when it is present.
            var settings = ConfigurationManager.ConnectionStrings["Repository"];
            if (settings != null && !string.IsNullOrEmpty(settings.ConnectionString))
            {
                builder.ConnectionString = settings.ConnectionString;
            }
            // Environment variables fill the user name and password only when config leaves them
            // empty.
            if (string.IsNullOrEmpty(builder.Username) && Environment.GetEnvironmentVariable("PGUSER") != null)
            {
                builder.Username = Environment.GetEnvironmentVariable("PGUSER");
            }
            if (string.IsNullOrEmpty(builder.Password) && Environment.GetEnvironmentVariable("PGPASSWORD") != null)
            {
                builder.Password = Environment.GetEnvironmentVariable("PGPASSWORD");
            }
            // Host and database always come from Initialize and override any values in the config
            // entry.
            builder.Host = _host;
            builder.Database = database;
            // Clamped into 1..1024 seconds, so 0 becomes 1 and 3600 becomes 1024.
            builder.Timeout = Math.Min(1024, Math.Max(1, timeoutSeconds));
            // Pooling is off for the maintenance and state probes and on for the repository
            // connections that RepositoryHelper uses.
            builder.Pooling = pooling;

            var connection = new NpgsqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
                return connection;
            }
            catch (Exception ex)
            {
                connection.Dispose();
                // The server is gone (or refuses us): pooled connections to it are stale.
                NpgsqlConnection.ClearAllPools();
                // Every failed open marks the repository unavailable, whichever caller made it.
                _status = RepositoryConnectionStatus.RepositoryUnavailable;
                throw new RepositoryConnectionException(RepositoryConnectionStatus.RepositoryUnavailable,
                    string.Format("Can't connect to database {0} on {1}: {2}", database, _host, ex.Message), ex);
            }
        }

        private static void CreateOrUpgrade()
        {
            // First phase, outside any transaction: ensure that the repository database exists.
            using (var connection = Open(MaintenanceDatabase, 15, false))
            {
                bool exists;
                using (var command = new NpgsqlCommand("SELECT count(*) FROM pg_database WHERE datname = @name", connection))
                {
                    command.Parameters.AddWithValue("name", _database);
                    exists = Convert.ToInt64(command.ExecuteScalar()) > 0;
                }
                if (!exists)
                {
                    // CREATE DATABASE can't take its name as a parameter, so the name is quoted as
                    // an identifier with embedded double quotes doubled; for example, my"db
                    // becomes "my""db".
                    using (var command = new NpgsqlCommand("CREATE DATABASE \"" + _database.Replace("\"", "\"\"") + "\" ENCODING 'UTF8'", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                    LogX.InfoFormat("Created repository database {0} on {1}.", _database, _host);
                }
            }

            // Second phase: the version check, the schema script and the version update share one
            // transaction, so they commit together or not at all.
            using (var connection = Open(_database, 15, true))
            using (var transaction = connection.BeginTransaction())
            {
                string current = null;
                // to_regclass returns null when repository_info doesn't exist, so a fresh database
                // leaves current null and gets the full schema.
                using (var command = new NpgsqlCommand("SELECT to_regclass('repository_info') IS NOT NULL", connection, transaction))
                {
                    if ((bool)command.ExecuteScalar())
                    {
                        command.CommandText = "SELECT version FROM repository_info";
                        current = command.ExecuteScalar() as string;
                    }
                }

                // A stored schema newer than SchemaVersion stops initialization; Initialize does
                // not retry this case.
                if (current != null && new Version(current) > new Version(SchemaVersion))
                {
                    throw new RepositoryConnectionException(RepositoryConnectionStatus.IncompatibleVersion,
                        string.Format("The repository schema version {0} is newer than this service's {1}.", current, SchemaVersion));
                }
                // An equal version skips the script; for example, a stored "0.9" runs Schema.sql
                // and is then set to "1.0".
                if (current == null || new Version(current) < new Version(SchemaVersion))
                {
                    using (var command = new NpgsqlCommand(ReadSchema(), connection, transaction))
                    {
                        command.ExecuteNonQuery();
                    }
                    using (var command = new NpgsqlCommand("UPDATE repository_info SET version = @version", connection, transaction))
                    {
                        command.Parameters.AddWithValue("version", SchemaVersion);
                        command.ExecuteNonQuery();
                    }
                    // The create message uses only {1}, because current is null in that case.
                    LogX.InfoFormat(current == null ? "Created the repository schema, version {1}." : "Upgraded the repository schema from version {0} to {1}.", current, SchemaVersion);
                }
                transaction.Commit();
            }
        }

        private static string ReadSchema()
        {
            // If the resource is missing the stream is null and StreamReader throws, which
            // Initialize reports as RepositoryUnavailable.
            using (var stream = typeof(RepositoryManager).Assembly.GetManifestResourceStream("Melretro.CoreServices.Repository.Schema.sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

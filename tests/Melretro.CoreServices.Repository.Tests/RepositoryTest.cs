/*
 * Gives each derived test class a repository database of its own. The constructor fills in default
 * PostgreSQL credentials when none are set and initializes the repository manager on a uniquely
 * named database at the loopback address. Sql runs raw statements against that database, and
 * Dispose drops it from the postgres maintenance database. The assembly attribute makes tests run
 * one at a time.
 */
using System;
using System.Threading;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melretro.CoreServices.Repository.Tests
{
    /// <summary>Each test gets a fresh repository database (melretro_h2_*) on 127.0.0.1, dropped afterwards.</summary>
    public abstract class RepositoryTest : IDisposable
    {
        /// <summary>
        /// Twelve hex digits of a new GUID make the name differ for each test instance, so one
        /// test's tables never meet another's.
        /// </summary>
        protected readonly string Database = "melretro_h2_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        protected RepositoryTest()
        {
            // Defaults apply only when a variable is unset; they are set before Initialize runs,
            // and Run below reads the same two variables for its own connections.
            if (Environment.GetEnvironmentVariable("PGUSER") == null) Environment.SetEnvironmentVariable("PGUSER", "postgres");
            if (Environment.GetEnvironmentVariable("PGPASSWORD") == null) Environment.SetEnvironmentVariable("PGPASSWORD", "postgres");
            RepositoryManager.Initialize("127.0.0.1", Database, CancellationToken.None, false);
        }

        /// <summary>Runs SQL on the test database, with the values as @p0, @p1...; returns the first value.</summary>
        protected object Sql(string sql, params object[] values)
        {
            return Run(Database, sql, values);
        }

        /// <summary>
        /// Opens one unpooled connection per call and binds each value as p0, p1... in order.
        /// ExecuteScalar then gives the first column of the first row, or null when no row comes
        /// back.
        /// </summary>
        static object Run(string database, string sql, object[] values)
        {
            var cs = new NpgsqlConnectionStringBuilder { Host = "127.0.0.1", Database = database, Pooling = false,
                Username = Environment.GetEnvironmentVariable("PGUSER"), Password = Environment.GetEnvironmentVariable("PGPASSWORD") };
            using (var connection = new NpgsqlConnection(cs.ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            // Pools are cleared first so no idle pooled connection keeps the test database open.
            // The drop runs from the postgres database, because a database can't be dropped over a
            // connection to itself, and FORCE ends any remaining sessions.
            NpgsqlConnection.ClearAllPools();
            Run("postgres", "DROP DATABASE IF EXISTS \"" + Database + "\" WITH (FORCE)", new object[0]);
        }
    }
}

/*
 * Wraps one Npgsql connection, and optionally one transaction, behind helpers that build a
 * parameterized command, run it and dispose of it. Callers get an instance from Open, issue
 * statements through Execute, Scalar, Query or First, call Commit when a transaction was
 * requested, and then dispose of it. Disposal rolls back any transaction still open and closes the
 * connection. DataRecordExtensions lets the row-mapping delegates read columns, turning database
 * nulls into defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace Melretro.CoreServices.Repository.Helpers
{
    /// <summary>
    /// One unit of repository work: a connection from RepositoryManager, optionally inside a
    /// transaction. Statements take their values as parameters, given as name/value pairs:
    /// db.Execute("UPDATE users SET sid = @sid WHERE id = @id", "sid", sid, "id", id).
    /// </summary>
    public sealed class RepositoryDb : IDisposable
    {
        private readonly NpgsqlConnection _connection;
        private NpgsqlTransaction _transaction;

        /// <summary>
        /// BeginTransaction needs an open connection, so RepositoryManager hands it over opened;
        /// the transaction starts at once, and every command below is enlisted in it.
        /// </summary>
        private RepositoryDb(bool transaction)
        {
            _connection = RepositoryManager.OpenConnection();
            if (transaction)
            {
                _transaction = _connection.BeginTransaction();
            }
        }

        /// <summary>Opens a connection; with transaction set, the work is kept only if Commit is called.</summary>
        public static RepositoryDb Open(bool transaction = false)
        {
            return new RepositoryDb(transaction);
        }

        public int Execute(string sql, params object[] args)
        {
            using (var command = Command(sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        public object Scalar(string sql, params object[] args)
        {
            using (var command = Command(sql, args))
            {
                object value = command.ExecuteScalar();
                // Both a NULL value and, per ADO.NET, an empty result come back as null.
                return value == DBNull.Value ? null : value;
            }
        }

        public List<T> Query<T>(string sql, Func<IDataRecord, T> map, params object[] args)
        {
            var result = new List<T>();
            using (var command = Command(sql, args))
            using (var reader = command.ExecuteReader())
            {
                // map receives the live reader, so it must copy values out; the reader is disposed
                // before the list is returned.
                while (reader.Read())
                {
                    result.Add(map(reader));
                }
            }
            return result;
        }

        /// <summary>The first row mapped, or default(T) when there is none.</summary>
        public T First<T>(string sql, Func<IDataRecord, T> map, params object[] args)
        {
            // Reads and maps every row, then keeps only the first, so the SQL itself should limit
            // the rows when that matters.
            var rows = Query(sql, map, args);
            return rows.Count > 0 ? rows[0] : default(T);
        }

        public void Commit()
        {
            if (_transaction != null)
            {
                _transaction.Commit();
                // Clearing the field keeps Dispose from rolling the committed work back and makes
                // a second Commit do nothing.
                _transaction = null;
            }
        }

        public void Dispose()
        {
            if (_transaction != null)
            {
                // A transaction not committed by now is undone, so an exception or early return
                // inside a using block discards the work.
                _transaction.Rollback();
                _transaction = null;
            }
            _connection.Dispose();
        }

        private NpgsqlCommand Command(string sql, object[] args)
        {
            var command = new NpgsqlCommand(sql, _connection, _transaction);
            // Arguments pair up as name, value; a trailing unpaired argument is skipped, and a
            // null value is sent as DBNull.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            }
            return command;
        }
    }

    /// <summary>Reads nullable columns by name.</summary>
    public static class DataRecordExtensions
    {
        /// <summary>
        /// Str, Int, Bool and Date map a NULL column to null, 0, false and DateTime.MinValue.
        /// </summary>
        public static string Str(this IDataRecord record, string name)
        {
            object value = record[name];
            return value == DBNull.Value ? null : (string)value;
        }

        public static int Int(this IDataRecord record, string name)
        {
            object value = record[name];
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static bool Bool(this IDataRecord record, string name)
        {
            object value = record[name];
            return value != DBNull.Value && (bool)value;
        }

        public static DateTime Date(this IDataRecord record, string name)
        {
            object value = record[name];
            // The stored value is labelled UTC without being converted.
            return value == DBNull.Value ? DateTime.MinValue : DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc);
        }
    }
}

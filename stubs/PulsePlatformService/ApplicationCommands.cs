// Stand-in for the commands a monitoring application (a SQLdm server) runs for the Newsfeed platform on
// the SQL Servers it watches (ApplicationExecute): each answer is computed, when it is asked for, from
// the sample servers given at start (SampleData). Commands that act on a server (refresh, kill a
// session, start/stop the agent or a job, save a query template) change that sample server in memory.
// An ad hoc query runs SELECT statements on the sample server's own tables (sys.databases,
// sys.dm_exec_sessions, msdb.dbo.sysjobs) and on constants.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace PulsePlatformService
{
    public static class ApplicationCommands
    {
        static readonly DateTime started = DateTime.UtcNow;
        /// <summary>When each server last had a scheduled refresh asked for (by instance name).</summary>
        static readonly Dictionary<string, DateTime> refreshed = new Dictionary<string, DateTime>();

        public static object Execute(SampleApplication application, string function, object[] args)
        {
            switch (function)
            {
                case "get-serverstatus":
                    return GetServerStatus(application);
                case "get-serveroverview":
                    return GetServerOverview(Server(application, args));
                case "get-activealerts":
                    return GetActiveAlerts(Server(application, args));
                case "get-metrichistory":
                    return GetMetricHistory(Server(application, args), args.Length > 1 && args[1] is TimeSpan ? (TimeSpan)args[1] : TimeSpan.FromHours(1));
                case "get-jobs":
                    return GetJobs(Server(application, args));
                case "get-jobhistory":
                    return GetJobHistory(Server(application, args), (Guid)args[1], args.Length > 3 ? Convert.ToInt32(args[3]) : 10);
                case "send-scheduledrefresh":
                    refreshed[Server(application, args).Name] = DateTime.UtcNow;
                    return new object[0];
                case "send-killsession":
                    return KillSession(Server(application, args), Convert.ToInt32(args[1]));
                case "send-startagent":
                case "send-stopagent":
                    return SetAgent(Server(application, args), function == "send-startagent");
                case "send-jobstart":
                case "send-jobstop":
                    return SetJob(Server(application, args), (string)args[1], function == "send-jobstart");
                case "get-sessions":
                    return GetSessions(Server(application, args), args);
                case "get-databases":
                    return GetDatabases(Server(application, args));
                case "get-databasefileinfo":
                    return GetDatabaseFiles(Server(application, args), (string)args[1]);
                case "get-databaselist":
                    return (IDictionary<string, bool>)Server(application, args).Databases
                        .ToDictionary(d => d.Name, d => String.Equals(d.Type, "System", StringComparison.OrdinalIgnoreCase));
                case "get-querytemplates":
                    return GetQueryTemplates(application);
                case "save-querytemplate":
                    return SaveQueryTemplate(application, Convert.ToInt32(args[0]), (string)args[1], (string)args[2]);
                case "save-querytemplate-new":
                    return SaveNewQueryTemplate(application, (string)args[0], (string)args[1]);
                case "delete-querytemplate":
                    application.QueryTemplates.RemoveAll(t => t.Id == Convert.ToInt32(args[0]));
                    return null;
                case "send-adhocquery":
                    return RunQuery(Server(application, args), (string)args[1], args.Length > 2 && args[2] is bool && (bool)args[2]);
                default:
                    throw new NotSupportedException("The application " + application.Name + " has no command '" + function + "'.");
            }
        }

        static SampleServer Server(SampleApplication application, object[] args)
        {
            string name = args.Length > 0 ? args[0] as string : null;
            var server = application.Servers.FirstOrDefault(s => String.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (server == null)
                throw new ArgumentException("The application " + application.Name + " monitors no server named '" + name + "'.");
            return server;
        }

        static DateTime Ago(int minutes) => DateTime.UtcNow.AddMinutes(-minutes);

        static DateTime LastRefresh(SampleServer server)
        {
            DateTime asked;
            DateTime scheduled = Ago(server.LastRefreshMinutesAgo);
            return refreshed.TryGetValue(server.Name, out asked) && asked > scheduled ? asked : scheduled;
        }

        static DataTable Table(string name, params object[] columns)
        {
            var table = new DataTable(name);
            for (int i = 0; i < columns.Length; i += 2)
                table.Columns.Add((string)columns[i], (Type)columns[i + 1]);
            return table;
        }

        static object Value(object value) => value ?? DBNull.Value;

        #region Status and overview

        static DataSet GetServerStatus(SampleApplication application)
        {
            var assets = Table("Assets", "SQLServerID", typeof(int), "InstanceName", typeof(string),
                "LastScheduledCollectionTime", typeof(DateTime), "MaintenanceModeEnabled", typeof(bool));
            var alerts = Table("Alerts", "SQLServerID", typeof(int), "Severity", typeof(int), "Subject", typeof(string));
            foreach (var server in application.Servers)
            {
                assets.Rows.Add(server.Id, server.Name, LastRefresh(server), server.Maintenance);
                // The most severe alert first: its severity is the server's.
                foreach (var alert in server.Alerts.OrderByDescending(a => a.Severity))
                    alerts.Rows.Add(server.Id, (int)alert.Severity, alert.Heading);
            }
            var result = new DataSet();
            result.Tables.Add(assets);
            result.Tables.Add(alerts);
            return result;
        }

        static readonly string[] Areas = { "Sessions", "Queries", "Resources", "Databases", "Services", "Logs", "Operational", "Custom" };

        static DataSet GetServerOverview(SampleServer server)
        {
            var config = Table("Config", "InstanceName", typeof(string), "CollectedAt", typeof(DateTime));
            config.Rows.Add(server.Name, DateTime.UtcNow);
            var alerts = Table("Alerts", "LastScheduledRefresh", typeof(DateTime), "NumberCritical", typeof(int),
                "NumberWarning", typeof(int), "NumberInformational", typeof(int));
            alerts.Rows.Add(LastRefresh(server), server.Alerts.Count(a => a.Severity == 8),
                server.Alerts.Count(a => a.Severity == 4), server.Alerts.Count(a => a.Severity == 2));
            var areas = Table("Areas", "Area", typeof(string), "State", typeof(int));
            foreach (string area in Areas)
                areas.Rows.Add(area, server.Alerts.Where(a => String.Equals(a.Category, area, StringComparison.OrdinalIgnoreCase))
                    .Select(a => (int)a.Severity).DefaultIfEmpty(0).Max());
            var properties = Table("Properties", "Name", typeof(string), "Value", typeof(string));
            properties.Rows.Add("Version", server.Version ?? "");
            properties.Rows.Add("Clustered", server.Clustered ? "Yes" : "No");
            foreach (var property in server.Properties.Where(p => p.Key != "Version" && p.Key != "Clustered"))
                properties.Rows.Add(property.Key, property.Value);
            var result = new DataSet();
            result.Tables.Add(config);
            result.Tables.Add(alerts);
            result.Tables.Add(areas);
            result.Tables.Add(properties);
            return result;
        }

        static DataTable GetActiveAlerts(SampleServer server)
        {
            var table = Table("Alerts", "AlertID", typeof(long), "Heading", typeof(string), "Message", typeof(string),
                "UTCOccurrenceDateTime", typeof(DateTime), "Severity", typeof(byte), "InstanceName", typeof(string),
                "DatabaseName", typeof(string), "MetricName", typeof(string), "Category", typeof(string),
                "StateEventDesc", typeof(string), "StateEvent", typeof(byte));
            foreach (var alert in server.Alerts.OrderByDescending(a => a.Severity).ThenBy(a => a.MinutesAgo))
                table.Rows.Add(alert.Id, alert.Heading, alert.Message, Ago(alert.MinutesAgo), alert.Severity, server.Name,
                    Value(alert.Database), alert.Metric, alert.Category, alert.StateEventDesc ?? "", alert.StateEvent);
            return table;
        }

        /// <summary>
        /// Each metric's samples, the last taken at the current interval's start and the others one
        /// interval apart before it, within the span asked for; a sample's state comes from the metric's
        /// thresholds.
        /// </summary>
        static DataSet GetMetricHistory(SampleServer server, TimeSpan span)
        {
            DateTime now = DateTime.UtcNow;
            var config = Table("Config", "InstanceName", typeof(string), "CollectedAt", typeof(DateTime));
            config.Rows.Add(server.Name, now);
            var data = Table("MetricData", "CollectionDateTime", typeof(DateTime), "State", typeof(byte),
                "Metric", typeof(int), "Value", typeof(object), "Instance", typeof(string));
            foreach (var metric in server.Metrics)
            {
                var interval = TimeSpan.FromMinutes(Math.Max(1, metric.IntervalMinutes));
                DateTime last = new DateTime(now.Ticks - now.Ticks % interval.Ticks, DateTimeKind.Utc);
                for (int i = 0; i < metric.Values.Count; i++)
                {
                    DateTime time = last - TimeSpan.FromTicks(interval.Ticks * (metric.Values.Count - 1 - i));
                    if (now - time > span)
                        continue;
                    double value = metric.Values[i];
                    byte state = metric.Critical != null && value >= metric.Critical ? (byte)8
                        : metric.Warning != null && value >= metric.Warning ? (byte)4 : (byte)1;
                    data.Rows.Add(time, state, metric.Metric, value, Value(metric.Instance));
                }
            }
            var result = new DataSet();
            result.Tables.Add(config);
            result.Tables.Add(data);
            return result;
        }

        #endregion

        #region Agent and jobs

        static DataTable GetJobs(SampleServer server)
        {
            var table = Table("Jobs", "JobId", typeof(Guid), "JobName", typeof(string), "Category", typeof(string),
                "Enabled", typeof(bool), "Scheduled", typeof(bool), "Status", typeof(string), "LastRunStatus", typeof(string),
                "LastRunStartTime", typeof(DateTime), "LastRunDuration", typeof(TimeSpan), "NextRunStartTime", typeof(DateTime),
                "Owner", typeof(string), "Description", typeof(string), "IsRunning", typeof(bool));
            table.ExtendedProperties["AgentStatus"] = server.AgentStatus;
            foreach (var job in server.Jobs)
            {
                var last = job.History.OrderBy(h => h.MinutesAgo).FirstOrDefault();
                table.Rows.Add(job.Id, job.Name, job.Category, job.Enabled, job.Scheduled,
                    job.Running ? "Executing" : job.Enabled ? "Suspended" : "Unknown",
                    last == null ? "Unknown" : last.Status,
                    last == null ? (object)DBNull.Value : Ago(last.MinutesAgo),
                    last == null ? TimeSpan.Zero : TimeSpan.FromSeconds(last.DurationSeconds),
                    job.NextRunMinutesFromNow == null || !job.Scheduled ? (object)DBNull.Value : DateTime.UtcNow.AddMinutes(job.NextRunMinutesFromNow.Value),
                    job.Owner, job.Description, job.Running);
            }
            return table;
        }

        static DataTable GetJobHistory(SampleServer server, Guid jobId, int size)
        {
            var table = Table("JobHistory", "JobId", typeof(Guid), "JobName", typeof(string), "Status", typeof(string),
                "StartTime", typeof(DateTime), "Duration", typeof(TimeSpan), "Retries", typeof(int), "Message", typeof(string));
            var job = server.Jobs.FirstOrDefault(j => j.Id == jobId);
            if (job != null)
                foreach (var run in job.History.OrderBy(h => h.MinutesAgo).Take(size))
                    table.Rows.Add(job.Id, job.Name, run.Status, Ago(run.MinutesAgo), TimeSpan.FromSeconds(run.DurationSeconds), run.Retries, run.Message ?? "");
            return table;
        }

        /// <summary>Starts or stops the agent; an empty answer is success, else its one element is the error.</summary>
        static object[] SetAgent(SampleServer server, bool start)
        {
            if (server.Clustered)
                return new object[] { new InvalidOperationException("The SQL Server Agent of a clustered server is started and stopped by the cluster.") };
            if (start == (server.AgentStatus == "Running"))
                return new object[] { new InvalidOperationException("The SQL Server Agent is already " + (start ? "running." : "stopped.")) };
            server.AgentStatus = start ? "Running" : "Stopped";
            return new object[0];
        }

        static object[] SetJob(SampleServer server, string jobName, bool start)
        {
            var job = server.Jobs.FirstOrDefault(j => j.Name == jobName);
            if (job == null)
                return new object[] { new ArgumentException("No job is named '" + jobName + "'.") };
            if (start && server.AgentStatus != "Running")
                return new object[] { new InvalidOperationException("The SQL Server Agent is not running.") };
            if (start == job.Running)
                return new object[] { new InvalidOperationException("The job '" + jobName + "' is " + (start ? "already running." : "not running.")) };
            job.Running = start;
            if (!start)
                job.History.Insert(0, new SampleJobRun { Status = "Cancelled", MinutesAgo = 0, Message = "The job was stopped by a user." });
            return new object[0];
        }

        #endregion

        #region Sessions

        static DataTable GetSessions(SampleServer server, object[] args)
        {
            string search = args.Length > 1 ? args[1] as string : null;
            Func<int, bool> flag = i => args.Length > i && args[i] is bool && (bool)args[i];
            bool active = flag(2), blocking = flag(3), blocked = flag(4), topCpu = flag(5), topIo = flag(6), topMemory = flag(7), topWait = flag(8);

            var blockers = new HashSet<int>(server.Sessions.Where(s => s.BlockedBy != null).Select(s => s.BlockedBy.Value));
            IEnumerable<SampleSession> sessions = server.Sessions;
            if (!String.IsNullOrEmpty(search))
                sessions = sessions.Where(s => new[] { s.User, s.Database, s.Application, s.Host, s.Status, s.LastCommand }
                    .Any(v => v != null && v.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0));
            if (active)
                sessions = sessions.Where(s => s.Type == "User" && !String.Equals(s.Status, "sleeping", StringComparison.OrdinalIgnoreCase));
            if (blocking)
                sessions = sessions.Where(s => blockers.Contains(s.Spid));
            if (blocked)
                sessions = sessions.Where(s => s.BlockedBy != null);
            if (topCpu)
                sessions = sessions.OrderByDescending(s => s.CpuSeconds).Take(10);
            if (topIo)
                sessions = sessions.OrderByDescending(s => s.IO).Take(10);
            if (topMemory)
                sessions = sessions.OrderByDescending(s => s.Memory).Take(10);
            if (topWait)
                sessions = sessions.OrderByDescending(s => s.WaitSeconds).Take(10);

            var table = Table("Sessions", "UTCCollectionDateTime", typeof(DateTime), "Spid", typeof(int), "Type", typeof(string),
                "Status", typeof(string), "User", typeof(string), "Database", typeof(string), "Application", typeof(string),
                "Cpu", typeof(TimeSpan), "CpuDelta", typeof(TimeSpan), "IO", typeof(long), "IODelta", typeof(long),
                "Memory", typeof(decimal), "Host", typeof(string), "NetLibrary", typeof(string), "NetworkAddress", typeof(string),
                "OpenTransactions", typeof(long), "LoginTime", typeof(DateTime), "LastActivity", typeof(DateTime),
                "WaitTime", typeof(TimeSpan), "WaitType", typeof(string), "WaitResource", typeof(string),
                "Blocking", typeof(bool), "BlockedBy", typeof(int), "LastCommand", typeof(string),
                "SessionUserAllocatedTotal", typeof(decimal), "SessionUserDeallocatedTotal", typeof(decimal),
                "SessionInternalAllocatedTotal", typeof(decimal), "SessionInternalDeallocatedTotal", typeof(decimal),
                "TaskUserAllocatedTotal", typeof(decimal), "TaskUserDeallocatedTotal", typeof(decimal),
                "TaskInternalAllocatedTotal", typeof(decimal), "TaskInternalDeallocatedTotal", typeof(decimal),
                "VersionStoreElapsedTime", typeof(TimeSpan));
            DateTime now = DateTime.UtcNow;
            foreach (var s in sessions)
                table.Rows.Add(now, s.Spid, s.Type, s.Status, s.User, s.Database, s.Application,
                    TimeSpan.FromSeconds(s.CpuSeconds), TimeSpan.Zero, s.IO, 0L, s.Memory, s.Host, s.NetLibrary, s.NetworkAddress,
                    s.OpenTransactions, Ago(s.LoginMinutesAgo), Ago(s.LastActivityMinutesAgo),
                    TimeSpan.FromSeconds(s.WaitSeconds), s.WaitType ?? "", s.WaitResource ?? "",
                    blockers.Contains(s.Spid), Value(s.BlockedBy), s.LastCommand ?? "",
                    s.TempdbKilobytes, 0m, 0m, 0m, 0m, 0m, 0m, 0m,
                    s.OpenTransactions > 0 ? now - Ago(s.LastActivityMinutesAgo) : TimeSpan.Zero);
            return table;
        }

        static object[] KillSession(SampleServer server, int spid)
        {
            var session = server.Sessions.FirstOrDefault(s => s.Spid == spid);
            if (session == null)
                return new object[] { new ArgumentException("No session has the spid " + spid + ".") };
            if (session.Type != "User")
                return new object[] { new InvalidOperationException("Only user sessions can be killed.") };
            server.Sessions.Remove(session);
            foreach (var other in server.Sessions.Where(s => s.BlockedBy == spid))
                other.BlockedBy = null;
            return new object[0];
        }

        #endregion

        #region Databases

        static DataTable GetDatabases(SampleServer server)
        {
            var table = Table("Databases", "Name", typeof(string), "Status", typeof(string), "Sessions", typeof(int),
                "State", typeof(int), "Type", typeof(string), "DataFileSize", typeof(decimal), "DataFilePctUsed", typeof(float),
                "LogFileSize", typeof(decimal), "LogFilePctUsed", typeof(float), "UserTables", typeof(int),
                "OldestOpenStart", typeof(DateTime), "LastBackup", typeof(DateTime), "Transactions", typeof(long));
            // The data file gives percentages; the command answers fractions (0.6 for 60%).
            foreach (var d in server.Databases)
                table.Rows.Add(d.Name, d.Status, server.Sessions.Count(s => s.Database == d.Name), Value(d.State), d.Type,
                    Value(d.DataFileSize), Value(d.DataFilePctUsed / 100), Value(d.LogFileSize), Value(d.LogFilePctUsed / 100), Value(d.UserTables),
                    d.OldestOpenMinutesAgo == null ? (object)DBNull.Value : Ago(d.OldestOpenMinutesAgo.Value),
                    d.LastBackupMinutesAgo == null ? (object)DBNull.Value : Ago(d.LastBackupMinutesAgo.Value),
                    Value(d.Transactions));
            return table;
        }

        static DataTable GetDatabaseFiles(SampleServer server, string database)
        {
            var table = Table("Files", "FilegroupName", typeof(string), "LogicalFileName", typeof(string), "IsDataFile", typeof(bool),
                "DriveName", typeof(string), "FilePath", typeof(string), "GrowthLabel", typeof(string), "FreeSpaceOnDisk", typeof(decimal),
                "CurrentSize", typeof(decimal), "CurrentUsedSize", typeof(decimal), "CurrentFreeSize", typeof(decimal),
                "CurrentPotentialFreeSize", typeof(decimal), "MaximumPotentialFileSize", typeof(decimal), "PercentUsed", typeof(float),
                "PercentFull", typeof(float), "PercentFreePotential", typeof(float), "PercentFreeCurrent", typeof(float),
                "ExpansionSpace", typeof(decimal), "InternalObjectsSpace", typeof(decimal), "MixedExtentsSpace", typeof(decimal),
                "UnallocatedSpace", typeof(decimal), "UserObjectsSpace", typeof(decimal), "VersionStoreSpace", typeof(decimal),
                "TempdbFileSize", typeof(decimal), "VersionStoreCleanupKilobytes", typeof(decimal),
                "VersionStoreGenerationKilobytes", typeof(decimal), "TimeDelta", typeof(TimeSpan));
            var db = server.Databases.FirstOrDefault(d => String.Equals(d.Name, database, StringComparison.OrdinalIgnoreCase));
            if (db == null)
                return table;
            bool tempdb = String.Equals(db.Name, "tempdb", StringComparison.OrdinalIgnoreCase);
            foreach (var f in db.Files)
            {
                // A file can grow to its maximum, or else as far as its disk allows.
                decimal maximum = f.MaximumSize ?? f.CurrentSize + f.FreeSpaceOnDisk;
                decimal free = f.CurrentSize - f.CurrentUsedSize;
                decimal potentialFree = maximum - f.CurrentUsedSize;
                Func<decimal, decimal, object> percent = (part, whole) => whole == 0 ? (object)DBNull.Value : (float)(part * 100 / whole);
                table.Rows.Add(f.FilegroupName, f.LogicalFileName, f.IsDataFile, DriveOf(f.FilePath), f.FilePath, f.GrowthLabel,
                    f.FreeSpaceOnDisk, f.CurrentSize, f.CurrentUsedSize, free, potentialFree, maximum,
                    percent(f.CurrentUsedSize, maximum), percent(f.CurrentUsedSize, f.CurrentSize), percent(potentialFree, maximum), percent(free, f.CurrentSize),
                    maximum - f.CurrentSize,
                    tempdb ? (object)(f.CurrentUsedSize / 4) : DBNull.Value, tempdb ? (object)(f.CurrentUsedSize / 8) : DBNull.Value,
                    tempdb ? (object)free : DBNull.Value, tempdb ? (object)(f.CurrentUsedSize / 2) : DBNull.Value,
                    tempdb ? (object)(f.CurrentUsedSize / 8) : DBNull.Value, tempdb ? (object)f.CurrentSize : DBNull.Value,
                    DBNull.Value, DBNull.Value, DBNull.Value);
            }
            return table;
        }

        static string DriveOf(string path) =>
            path != null && path.Length > 1 && path[1] == ':' ? path.Substring(0, 1).ToUpperInvariant() : "";

        #endregion

        #region Query templates and ad hoc queries

        static DataTable GetQueryTemplates(SampleApplication application)
        {
            var table = Table("Templates", "ScriptID", typeof(int), "Name", typeof(string), "ScriptText", typeof(string));
            foreach (var template in application.QueryTemplates)
                table.Rows.Add(template.Id, template.Name, template.Text);
            return table;
        }

        static DataTable SaveQueryTemplate(SampleApplication application, int id, string name, string text)
        {
            var template = application.QueryTemplates.FirstOrDefault(t => t.Id == id);
            if (template == null)
                throw new ArgumentException("No query template has the id " + id + ".");
            template.Name = name;
            template.Text = text;
            return GetQueryTemplates(application);
        }

        static int SaveNewQueryTemplate(SampleApplication application, string name, string text)
        {
            int id = application.QueryTemplates.Select(t => t.Id).DefaultIfEmpty(0).Max() + 1;
            application.QueryTemplates.Add(new SampleQueryTemplate { Id = id, Name = name, Text = text });
            return id;
        }

        static readonly Regex selectPattern = new Regex(
            @"^SELECT\s+(?:TOP\s+\(?(?<top>\d+)\)?\s+)?(?<columns>.+?)(?:\s+FROM\s+(?<table>[\w\.\[\]]+)(?:\s+WHERE\s+(?<where>.+?))?(?:\s+ORDER\s+BY\s+(?<order>.+?))?)?$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Runs a batch on the sample server: USE and SET ROWCOUNT/NOCOUNT, then SELECT statements.
        /// Answers [duration, rows affected, null, result DataSet or null]; a failure answers [error].
        /// </summary>
        static object[] RunQuery(SampleServer server, string batch, bool returnData)
        {
            DateTime began = DateTime.UtcNow;
            string database = "master";
            int rowCount = 0;
            int rows = 0;
            var result = new DataSet("Results");
            try
            {
                string text = Regex.Replace(batch ?? "", @"/\*.*?\*/", " ", RegexOptions.Singleline);
                text = Regex.Replace(text, @"--[^\r\n]*", " ");
                foreach (string statement in Regex.Split(text, @";|\r?\n(?=\s*(?:USE|SET|SELECT)\b)", RegexOptions.IgnoreCase)
                    .Select(s => Regex.Replace(s, @"\s+", " ").Trim()).Where(s => s.Length > 0))
                {
                    Match use = Regex.Match(statement, @"^USE\s+\[?(?<db>[^\]]+?)\]?$", RegexOptions.IgnoreCase);
                    Match set = Regex.Match(statement, @"^SET\s+(?<option>ROWCOUNT|NOCOUNT)\s+(?<value>\w+)$", RegexOptions.IgnoreCase);
                    Match select = selectPattern.Match(statement);
                    if (use.Success)
                    {
                        database = use.Groups["db"].Value.Replace("]]", "]");
                        if (!server.Databases.Any(d => String.Equals(d.Name, database, StringComparison.OrdinalIgnoreCase)))
                            throw new ArgumentException("Database '" + database + "' does not exist.");
                    }
                    else if (set.Success)
                    {
                        if (set.Groups["option"].Value.ToUpperInvariant() == "ROWCOUNT")
                            rowCount = Int32.Parse(set.Groups["value"].Value, CultureInfo.InvariantCulture);
                    }
                    else if (select.Success)
                    {
                        DataTable table = Select(server, database, select);
                        int limit = new[] { rowCount, select.Groups["top"].Success ? Int32.Parse(select.Groups["top"].Value) : 0 }.Where(n => n > 0).DefaultIfEmpty(0).Min();
                        while (limit > 0 && table.Rows.Count > limit)
                            table.Rows.RemoveAt(table.Rows.Count - 1);
                        rows += table.Rows.Count;
                        table.TableName = "Table" + result.Tables.Count;
                        result.Tables.Add(table);
                    }
                    else
                        throw new NotSupportedException("The sample server runs only USE, SET ROWCOUNT and SELECT statements: '" + statement + "'.");
                }
            }
            catch (Exception ex)
            {
                return new object[] { new InvalidOperationException(ex.Message) };
            }
            return new object[] { DateTime.UtcNow - began, rows, null, returnData ? result : null };
        }

        static DataTable Select(SampleServer server, string database, Match select)
        {
            string columns = select.Groups["columns"].Value.Trim();
            if (!select.Groups["table"].Success)
            {
                // Constants and functions: SELECT 1, SELECT @@VERSION, SELECT GETDATE() AS Now ...
                var constants = new DataTable();
                var values = new List<object>();
                foreach (string item in SplitList(columns))
                {
                    string expression = item, name = "";
                    Match alias = Regex.Match(item, @"^(?<e>.+?)\s+(?:AS\s+)?\[?(?<n>\w+)\]?$", RegexOptions.IgnoreCase);
                    if (alias.Success && !item.TrimEnd().EndsWith(")") && !item.TrimEnd().EndsWith("'"))
                    {
                        expression = alias.Groups["e"].Value;
                        name = alias.Groups["n"].Value;
                    }
                    object value = Constant(server, database, expression.Trim());
                    constants.Columns.Add(name.Length > 0 ? name : "Column" + (constants.Columns.Count + 1), value.GetType());
                    values.Add(value);
                }
                constants.Rows.Add(values.ToArray());
                return constants;
            }

            DataTable source = Source(server, database, select.Groups["table"].Value.Replace("[", "").Replace("]", "").ToLowerInvariant());
            string where = select.Groups["where"].Success ? select.Groups["where"].Value.Replace("!=", "<>") : "";
            string order = select.Groups["order"].Success ? select.Groups["order"].Value.Replace("[", "").Replace("]", "") : "";
            DataTable rows = source.Select(where, order).Aggregate(source.Clone(), (t, r) => { t.ImportRow(r); return t; });
            if (columns == "*")
                return rows;
            var names = SplitList(columns).Select(c => c.Replace("[", "").Replace("]", "").Trim()).ToArray();
            foreach (string name in names.Where(n => !rows.Columns.Contains(n)))
                throw new ArgumentException("Invalid column name '" + name + "'.");
            return rows.DefaultView.ToTable(false, names);
        }

        static IEnumerable<string> SplitList(string list) => Regex.Split(list, @",(?=(?:[^']*'[^']*')*[^']*$)").Select(s => s.Trim());

        static object Constant(SampleServer server, string database, string expression)
        {
            switch (expression.ToUpperInvariant())
            {
                case "@@VERSION":
                    return server.Version ?? "";
                case "@@SERVERNAME":
                    return server.Name;
                case "DB_NAME()":
                    return database;
                case "GETDATE()":
                    return DateTime.Now;
                case "GETUTCDATE()":
                    return DateTime.UtcNow;
                case "@@SPID":
                    return 51;
            }
            return new DataTable().Compute(expression, "");
        }

        /// <summary>The sample server's tables, as the SQL Server catalog names them.</summary>
        static DataTable Source(SampleServer server, string database, string name)
        {
            switch (name)
            {
                case "sys.databases":
                case "master.sys.databases":
                    var databases = Table("databases", "name", typeof(string), "database_id", typeof(int), "state_desc", typeof(string), "is_system", typeof(bool));
                    int id = 1;
                    foreach (var d in server.Databases)
                        databases.Rows.Add(d.Name, id++, (d.Status ?? "Normal").ToUpperInvariant() == "NORMAL" ? "ONLINE" : (d.Status ?? "").ToUpperInvariant(),
                            String.Equals(d.Type, "System", StringComparison.OrdinalIgnoreCase));
                    return databases;
                case "sys.dm_exec_sessions":
                case "sys.sysprocesses":
                case "master.dbo.sysprocesses":
                    var sessions = Table("sessions", "session_id", typeof(int), "status", typeof(string), "login_name", typeof(string),
                        "host_name", typeof(string), "program_name", typeof(string), "database_name", typeof(string), "cpu_time", typeof(long));
                    foreach (var s in server.Sessions)
                        sessions.Rows.Add(s.Spid, s.Status, s.User, s.Host, s.Application, s.Database, (long)(s.CpuSeconds * 1000));
                    return sessions;
                case "msdb.dbo.sysjobs":
                case "dbo.sysjobs":
                    if (name == "dbo.sysjobs" && !String.Equals(database, "msdb", StringComparison.OrdinalIgnoreCase))
                        break;
                    var jobs = Table("sysjobs", "job_id", typeof(Guid), "name", typeof(string), "enabled", typeof(bool), "description", typeof(string), "category", typeof(string));
                    foreach (var j in server.Jobs)
                        jobs.Rows.Add(j.Id, j.Name, j.Enabled, j.Description, j.Category);
                    return jobs;
            }
            throw new ArgumentException("Invalid object name '" + name + "'.");
        }

        #endregion
    }
}

// Stand-in for the monitoring applications registered with the Newsfeed platform (SQLdm servers, which
// command the SQL Servers they watch) and for a platform's first users: the data this replacement is
// given at start, read from a JSON file (servers.json beside the program, or the file PULSE_DATA_FILE
// names). Times in it are given relative to the start ("minutesAgo"), so the samples stay current.
using System;
using System.Collections.Generic;
using System.IO;
using Melretro.Newsfeed.Shared.DataModel;
using Newtonsoft.Json;

namespace PulsePlatformService
{
    public class SampleData
    {
        public static string DataFile =>
            Environment.GetEnvironmentVariable("PULSE_DATA_FILE")
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "servers.json");

        public static SampleData Load()
        {
            if (!File.Exists(DataFile))
                return new SampleData();
            return JsonConvert.DeserializeObject<SampleData>(File.ReadAllText(DataFile)) ?? new SampleData();
        }

        /// <summary>The administrator shown until one is set through the configuration service.</summary>
        public AdminInfo Administrator { get; set; }
        /// <summary>Users the platform starts with (added once, on the first start with an empty state).</summary>
        public List<SampleUser> Users { get; set; } = new List<SampleUser>();
        public List<SampleApplication> Applications { get; set; } = new List<SampleApplication>();
    }

    public class SampleUser
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string MobilePhone { get; set; }
        public string WorkPhone { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public bool Disabled { get; set; }
    }

    public class SampleApplication
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Endpoint { get; set; }
        public List<SampleQueryTemplate> QueryTemplates { get; set; } = new List<SampleQueryTemplate>();
        public List<SampleServer> Servers { get; set; } = new List<SampleServer>();
    }

    public class SampleQueryTemplate
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class SampleServer
    {
        /// <summary>The server's id in its application.</summary>
        public int Id { get; set; }
        /// <summary>Instance name.</summary>
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Version { get; set; }
        public bool Clustered { get; set; }
        public bool Maintenance { get; set; }
        public int LastRefreshMinutesAgo { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        /// <summary>Rights of named users (e-mail address: "Update", "Disabled"); anyone else has no restriction.</summary>
        public Dictionary<string, string> Rights { get; set; } = new Dictionary<string, string>();
        public string AgentStatus { get; set; } = "Running";
        public List<SampleAlert> Alerts { get; set; } = new List<SampleAlert>();
        public List<SampleDatabase> Databases { get; set; } = new List<SampleDatabase>();
        public List<SampleSession> Sessions { get; set; } = new List<SampleSession>();
        public List<SampleJob> Jobs { get; set; } = new List<SampleJob>();
        public List<SampleMetric> Metrics { get; set; } = new List<SampleMetric>();
    }

    public class SampleAlert
    {
        public long Id { get; set; }
        public string Heading { get; set; }
        public string Message { get; set; }
        /// <summary>0/1 OK, 2 informational, 4 warning, 8 critical.</summary>
        public byte Severity { get; set; }
        public string Database { get; set; }
        public string Metric { get; set; }
        /// <summary>Sessions, Queries, Resources, Databases, Services, Logs, Operational, Custom...</summary>
        public string Category { get; set; }
        /// <summary>How the state changed (e.g. 20 raised to critical, 18 raised to warning, 19 raised to info).</summary>
        public byte StateEvent { get; set; }
        public string StateEventDesc { get; set; }
        public int MinutesAgo { get; set; }
    }

    public class SampleDatabase
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public int? State { get; set; }
        /// <summary>"System" or "User".</summary>
        public string Type { get; set; }
        public decimal? DataFileSize { get; set; }
        public float? DataFilePctUsed { get; set; }
        public decimal? LogFileSize { get; set; }
        public float? LogFilePctUsed { get; set; }
        public int? UserTables { get; set; }
        public int? OldestOpenMinutesAgo { get; set; }
        public int? LastBackupMinutesAgo { get; set; }
        public long? Transactions { get; set; }
        public List<SampleDatabaseFile> Files { get; set; } = new List<SampleDatabaseFile>();
    }

    public class SampleDatabaseFile
    {
        public string FilegroupName { get; set; }
        public string LogicalFileName { get; set; }
        public bool IsDataFile { get; set; }
        public string FilePath { get; set; }
        public string GrowthLabel { get; set; }
        public decimal FreeSpaceOnDisk { get; set; }
        public decimal CurrentSize { get; set; }
        public decimal CurrentUsedSize { get; set; }
        public decimal? MaximumSize { get; set; }
    }

    public class SampleSession
    {
        public int Spid { get; set; }
        /// <summary>"User" or "System".</summary>
        public string Type { get; set; } = "User";
        public string Status { get; set; }
        public string User { get; set; }
        public string Database { get; set; }
        public string Application { get; set; }
        public double CpuSeconds { get; set; }
        public long IO { get; set; }
        public decimal Memory { get; set; }
        public string Host { get; set; }
        public string NetLibrary { get; set; }
        public string NetworkAddress { get; set; }
        public long OpenTransactions { get; set; }
        public int LoginMinutesAgo { get; set; }
        public int LastActivityMinutesAgo { get; set; }
        public double WaitSeconds { get; set; }
        public string WaitType { get; set; }
        public string WaitResource { get; set; }
        public int? BlockedBy { get; set; }
        public string LastCommand { get; set; }
        public decimal TempdbKilobytes { get; set; }
    }

    public class SampleJob
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Scheduled { get; set; } = true;
        public bool Running { get; set; }
        public string Owner { get; set; }
        public string Description { get; set; }
        public int? NextRunMinutesFromNow { get; set; }
        /// <summary>Past runs, newest first.</summary>
        public List<SampleJobRun> History { get; set; } = new List<SampleJobRun>();
    }

    public class SampleJobRun
    {
        /// <summary>Succeeded, Failed, Cancelled, Retry.</summary>
        public string Status { get; set; }
        public int MinutesAgo { get; set; }
        public double DurationSeconds { get; set; }
        public int Retries { get; set; }
        public string Message { get; set; }
    }

    public class SampleMetric
    {
        /// <summary>The metric's id (SQLdm Mobile's MetricType value).</summary>
        public int Metric { get; set; }
        public string Instance { get; set; }
        public int IntervalMinutes { get; set; } = 6;
        /// <summary>Samples, oldest first; the last one was taken at the start.</summary>
        public List<double> Values { get; set; } = new List<double>();
        /// <summary>At or above this a sample is a warning.</summary>
        public double? Warning { get; set; }
        /// <summary>At or above this a sample is critical.</summary>
        public double? Critical { get; set; }
    }
}

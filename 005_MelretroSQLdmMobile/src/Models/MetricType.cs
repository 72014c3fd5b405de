/*
 * Identifies monitored metrics by explicit numeric values, and every member has a Description
 * attribute that gives its display text. Each value is set by hand, so members can be reordered
 * freely, but changing a number changes which metric that number denotes wherever values are
 * stored or cast. Neither the numbers nor the descriptions are unique, so neither one alone always
 * identifies a single member name.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    using System;
    using System.ComponentModel;

    public enum MetricType
    {
        [Description("Response Time")]
        ResponseTime = 0x16,
        [Description("Active Sessions")]
        ActiveSessions = 0x74,
        [Description("Blocked Sessions")]
        BlockedSessions = 0x3a,
        [Description("Clients")]
        ClientComputers = 0x39,
        [Description("Idle Sessions")]
        IdleSessions = 0x5c,
        [Description("System Sessions")]
        SystemSessions = 0x4d,
        [Description("Lead Blockers")]
        LeadBlockers = 0x23,
        [Description("Total Deadlocks")]
        TotalDeadlocks = 0x55,
        /// <summary>
        /// Value 0 makes this the default of any unset MetricType field or array element, so an
        /// uninitialised metric reads as SQL Server CPU.
        /// </summary>
        [Description("SQL Server")]
        CPUSQLServer = 0,
        [Description("Total")]
        CPUTotal = 0x1a,
        [Description("SQL Used")]
        MemorySQLUsed = 0x4a,
        [Description("SQL Allocated")]
        MemorySQLAllocated = 0x49,
        [Description("Total Used")]
        MemoryTotal = 0x18,
        [Description("Disk Busy")]
        DiskBusy = 30,
        [Description("Packets Sent")]
        PacketsSent = 0x33,
        [Description("Packets Received")]
        PacketsReceived = 0x2f,
        /// <summary>
        /// Shares value 8 with CallRatesBatches, so the two compare equal at run time.
        /// Enum.ToString on 8 returns one of the two names, and which one it returns is not fixed.
        /// </summary>
        [Description("Batches Received")]
        BatchesReceived = 8,
        [Description("Processor Queue Length")]
        ProcessorQueueLength = 0x1d,
        [Description("Privileged")]
        ProcessorTimePrivileged = 0x1b,
        [Description("User")]
        ProcessorTimeUser = 0x1c,
        [Description("Compiles")]
        CallRatesCompiles = 0x48,
        [Description("Re-Compiles")]
        CallRatesReCompiles = 0x4c,
        /// <summary>
        /// Same constant as BatchesReceived, so a switch cannot have case labels for both; the
        /// compiler rejects the second label as a duplicate.
        /// </summary>
        [Description("Batches")]
        CallRatesBatches = 8,
        [Description("Paging")]
        Paging = 0x19,
        [Description("Buffer Cache Hit Ratio")]
        HitRatioBufferCache = 9,
        [Description("Procedure Cache Hit Ratio")]
        HitRatioProcedureCache = 0x41,
        [Description("Page Life Expectancy")]
        PageLifeExpectancy = 0x34,
        [Description("SQL Server Physical I/O Errors")]
        SQLServerPhysicalIOErrors = 11,
        /// <summary>
        /// Page reads, checkpoint writes, lazy writer writes and read-ahead pages each share their
        /// description with the matching PerSecond member. The text alone cannot tell a total from
        /// a rate; only the numeric value, here 0x38 against 0x3b, can.
        /// </summary>
        [Description("Page Reads")]
        PageReads = 0x38,
        [Description("Page Reads")]
        PageReadsPerSecond = 0x3b,
        [Description("Page Writes")]
        PageWrites = 0x3e,
        [Description("Page Writes")]
        PageWritesPerSecond = 0x3f,
        [Description("Checkpoint Writes")]
        CheckpointWrites = 12,
        [Description("Checkpoint Writes")]
        CheckpointWritesPerSecond = 14,
        [Description("Lazy Writer Writes")]
        LazyWriterWrites = 0x21,
        [Description("Lazy Writer Writes")]
        LazyWriterWritesPerSecond = 0x22,
        [Description("Read Ahead Pages")]
        ReadAheadPages = 0x43,
        [Description("Read Ahead Pages")]
        ReadAheadPagesPerSecond = 0x44,
        [Description("Disk Reads Per Second")]
        DiskReadsPerSecond = 0x56,
        [Description("Disk Transfers Per Second")]
        DiskTransfersPerSecond = 0x57,
        [Description("Disk Writes Per Second")]
        DiskWritesPerSecond = 0x58,
        [Description("Disk Milliseconds Per Read")]
        DiskAverageTimePerRead = 0x59,
        [Description("Disk Milliseconds Per Transfer")]
        DiskAverageTimePerTransfer = 90,
        [Description("Disk Milliseconds Per Write")]
        DiskAverageTimePerWrite = 0x5b,
        [Description("Open Transactions")]
        OpenTransactions = 0x2b,
        [Description("Lock Waits")]
        LockWaits = 36,
        [Description("Buffer Cache Size")]
        BufferCacheSize = 10,
        [Description("Procedure Cache Size")]
        ProcedureCacheSize = 0x42,
        [Description("VM CPU Usage")]
        VmCPUUsage = 0x5d,
        [Description("VM Memory Usage")]
        VmMemUsage = 0x5e,
        [Description("Log Flushes")]
        LogFlushes = 0x29,
        /// <summary>
        /// From here on, descriptions are single words such as Lock or Other. Other also labels
        /// LockOptimizerConnectionSortHashIndexMemory, and Database labels both UsedDataMemory and
        /// WaitTimeDatabase.
        /// </summary>
        [Description("I/O")]
        IOWaits = 0x5f,
        /// <summary>
        /// Distinct from LockWaits, which is 36. The two have similar names but different values,
        /// and their descriptions are Lock Waits and Lock.
        /// </summary>
        [Description("Lock")]
        LockWaits2 = 0x60,
        [Description("Memory")]
        MemoryWaits = 0x61,
        [Description("Log")]
        TransactionLogWaits = 0x62,
        [Description("Other")]
        OtherWaits = 0x63,
        [Description("Signal")]
        SignalWaits = 100,
        [Description("Free")]
        BufferCacheFreePages = 0x65,
        [Description("Database")]
        UsedDataMemory = 0x66,
        [Description("Other")]
        LockOptimizerConnectionSortHashIndexMemory = 0x67,
        [Description("Procedure Cache")]
        ProcedureCachePages = 0x68,
        [Description("Database")]
        WaitTimeDatabase = 0x69,
        [Description("Extent")]
        WaitTimeExtent = 0x6a,
        [Description("Key")]
        WaitTimeKey = 0x6b,
        [Description("Page")]
        WaitTimePage = 0x6c,
        [Description("RID")]
        WaitTimeRID = 0x6d,
        [Description("Table")]
        WaitTimeTable = 110,
        /// <summary>
        /// Values 0x6f to 0x73 equal the DatabaseMetrics members in the same order, so a
        /// DatabaseMetrics value cast to MetricType lands in this block.
        /// </summary>
        [Description("Transactions Per Sec")]
        TransactionsPerSecond = 0x6f,
        [Description("LogFlushes Per Sec")]
        LogFlushesPerSecond2 = 0x70,
        [Description("NumberReads Per Sec")]
        NumberReadsPerSecond = 0x71,
        [Description("NumberWrites Per Sec")]
        NumberWritesPerSecond = 0x72,
        [Description("IoStallMS Per Sec")]
        IoStallMSPerSecond = 0x73,
        /// <summary>
        /// At 0x75 this is the highest value, though 0x74 is ActiveSessions near the top. A new
        /// member needs a number checked against every value above, because the compiler accepts
        /// repeats, as it does for 8.
        /// </summary>
        [Description("Transactions")]
        CallRatesTransactions = 0x75
    }
}

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// The metric an alert story is about, named by its "$metric" placeholder. Where an alert is on a
    /// sampled metric, its value is that metric's id (the number SQLdm Mobile's MetricType gives it).
    /// </summary>
    public enum AlertType
    {
        SQLCPUUsagePct = 0,
        ReadWriteErrors = 11,
        ServerResponseTime = 22,
        OSMemoryUsagePct = 24,
        OSMemoryPagesPerSecond = 25,
        OSCPUUsagePct = 26,
        OSCPUPrivilegedTimePct = 27,
        OSUserCPUUsagePct = 28,
        OSCPUProcessorQueueLength = 29,
        OSDiskPhysicalDiskTimePct = 30,
        PageLifeExpectancy = 52,
        ClientComputers = 57,
        BlockedSessions = 58,
        ProcCacheHitRatio = 65,
        Deadlock = 85,
        DiskReadsPerSecond = 86,
        DiskTransfersPerSecond = 87,
        DiskWritesPerSecond = 88,
        AverageDiskMillisecondsPerRead = 89,
        AverageDiskMillisecondsPerTransfer = 90,
        AverageDiskMillisecondsPerWrite = 91,
        UserConnectionPct = 116,

        SQLMemoryUsagePct = 200,
        BlockingAlert,
        OldestOpenTransMinutes,
        LongRunningVersionStoreTransaction,
        SessionTempdbSpaceUsage,
        AgentServiceStatus,
        SqlServiceStatus,
        DtcServiceStatus,
        FullTextServiceStatus,
        BombedJobs,
        LongJobs,
        LongJobsMinutes,
        JobCompletion,
        VersionStoreGenerationRatio,
        VersionStoreSize,
        TempdbContention
    }
}

/*
 * Database rate metrics valued 0x6f to 0x73, matching MetricType's TransactionsPerSecond through
 * IoStallMSPerSecond, so a cast between the enums keeps the metric.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    using System.ComponentModel;

    public enum DatabaseMetrics
    {
        [Description("Transactions/sec")] TransactionsPerSecond = 0x6f,
        [Description("Log Flushes/sec")] LogFlushesPerSecond = 0x70,
        [Description("Reads/sec")] ReadsPerSecond = 0x71,
        [Description("Writes/sec")] WritesPerSecond = 0x72,
        [Description("IO Stall ms/sec")] IOStallMillisecondPerSecond = 0x73
    }
}

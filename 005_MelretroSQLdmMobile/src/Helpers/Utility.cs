/*
 * Static helpers for a mobile monitoring web front end. They turn newsfeed story text with @[...]
 * placeholder tags into HTML links and build the MVC URLs that alert ids, metrics and object lists
 * point to. They also render like and follow sentences, relative times, units, truncated strings
 * and small PNG text labels. The static constructor fills two shared lookup tables before any
 * member runs: MetricGroupings, which maps metric groupings to metric groups, and chartPanels,
 * which maps server versions to the charts shown per chart grouping. GetAlertMetricUrl and the URL
 * builders below it search MetricGroupings to pick a grouping for a metric, and
 * UpdatePlaceholderTags calls GetAlertMetricUrl for metric tags and BuildDirectoryListUrl for
 * object lists. Several members build URLs from HttpContext.Current and compare ids with
 * SessionHandler.CurrentUserId, so they need a current HTTP request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Xml.Linq;
using Melretro.Newsfeed.Core;
using System.Reflection;
using Melretro.Newsfeed.Core.Remoting;
using Melretro.Newsfeed.Shared.DataModel;
using DataModel = Melretro.Newsfeed.Shared.DataModel;
using MelretroModel = Melretro.Newsfeed.Shared.DataModel;
using Melretro.SQLdm.Mobile.Models;
using Melretro.SQLdm.Mobile.Properties;
using Story = Melretro.Newsfeed.Shared.DataModel.Story;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public static class Utility
    {
        /// <summary>
        /// Link with the URL in {0} and the text in {1}; used where the text is known before
        /// formatting, as for metric tags.
        /// </summary>
        private const string PLACEHOLDERLINK = "<a href='{0}' class='ui-link' rel='external'>{1}</a>";
        /// <summary>
        /// The doubled braces survive String.Format as ${Name}. Once the URL fills {0}, the result
        /// is a Regex replacement pattern that copies each match's Name group into the link text.
        /// </summary>
        private const string REGEXPLACEHOLDERLINK = "<a href='{0}' class='ui-link' rel='external'>${{Name}}</a>";

        /// <summary>
        /// Matches @[Id:Name] where Id is digits, possibly none. Name runs lazily to the first ']',
        /// so a name holding ']' is cut there, and Singleline lets a name span line breaks. For
        /// "@[2:Asset Name]", Id is "2" and Name is "Asset Name".
        /// </summary>
        static readonly Regex objectRegex = new Regex(@"@\[(?<Id>\d*?):(?<Name>.*?)]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
        /// <summary>
        /// Matches @[$Metric:Name], where Metric is the var name without its '$' and is looked up
        /// in the story's Vars XML. Tags starting with '$' or a letter never match objectRegex,
        /// whose Id allows only digits before the colon.
        /// </summary>
        static readonly Regex metricRegex = new Regex(@"@\[\$(?<Metric>.*?):(?<Name>.*?)]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
        /// <summary>
        /// IgnoreCase makes the literal keywords Post, Info, Comment and ObjectList match in any
        /// case, so "@[post(17):reply]" still matches with Id "17".
        /// </summary>
        static readonly Regex postRegex = new Regex(@"@\[Post\((?<Id>.*?)\):(?<Name>.*?)]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
        static readonly Regex infoRegex = new Regex(@"@\[Info\((?<Id>.*?)\):(?<Name>.*?)]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
        static readonly Regex commentRegex = new Regex(@"@\[Comment\((?<Id>.*?)\):(?<Name>.*?)]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
        /// <summary>
        /// The ObjectList tag carries no ids. Its link is built from the objectList argument of
        /// UpdatePlaceholderTags, so every such tag in one text gets the same URL.
        /// </summary>
        static readonly Regex listRegex = new Regex(@"@\[ObjectList\(\)\:(?<Name>.*?)]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        /// <summary>
        /// Chart layout per server version, filled by the static constructor with SQL2008, SQL2005
        /// and SQL2000 entries. Field initializers run before the static constructor body, so this
        /// dictionary exists when the constructor adds to it.
        /// </summary>
        private static Dictionary<SQLServerVersion, Dictionary<ChartGrouping, List<ChartPlaceHolder>>> chartPanels = new Dictionary<SQLServerVersion, Dictionary<ChartGrouping, List<ChartPlaceHolder>>>();

        public static Dictionary<ChartGrouping, List<ChartPlaceHolder>> ChartPanels(int applicationId, int assetId)
        {
            // The version comes from UIProcess for the given application and asset, and a version
            // with no entry here throws KeyNotFoundException. SQL2008 and SQL2005 return the same
            // dictionary instance, so a caller that changes one changes both.
            return chartPanels[UIProcess.GetSQLServerVersion(applicationId, assetId)];
        }

        /// <summary>
        /// Runs once before the class is first used. It must set MetricGroupings before any URL
        /// builder searches it, and it must add every chartPanels entry before ChartPanels reads
        /// them.
        /// </summary>
        static Utility()
        {
            // Each metric grouping lists metric groups built either from one metric or from a
            // title and a list of metrics. A metric may sit in several groupings; for example,
            // ResponseTime is in Sessions, ResourcesSummary and ResourcesSessions, which matters
            // to the First() searches in GetResourcesUrl and GetSessionsUrl.
            MetricGroupings = new Dictionary<MetricGrouping, List<MetricGroup>>
            {
                { 
                    MetricGrouping.Sessions, new List<MetricGroup>
                    {
                        new MetricGroup(MetricType.ResponseTime),
                        new MetricGroup(MetricType.ClientComputers),
                        new MetricGroup("Sessions", new List<MetricType>
                            { 
                                MetricType.ActiveSessions, 
                                MetricType.IdleSessions, 
                                MetricType.SystemSessions 
                            }),
                        new MetricGroup("Blocked Sessions", new List<MetricType> 
                            { 
                                MetricType.BlockedSessions, 
                                MetricType.LeadBlockers, 
                                MetricType.TotalDeadlocks 
                            })
                    }
                },
                { 
                    MetricGrouping.ResourcesSummary, new List<MetricGroup> 
                    { 
                        new MetricGroup(MetricType.ResponseTime),
                        new MetricGroup("CPU Usage", new List<MetricType>
                            { 
                                MetricType.CPUSQLServer, 
                                MetricType.CPUTotal 
                            }),
                        new MetricGroup("Memory Usage", new List<MetricType>
                            { 
                                MetricType.MemorySQLUsed, 
                                MetricType.MemorySQLAllocated, 
                                MetricType.MemoryTotal 
                            }),
                        new MetricGroup(MetricType.DiskBusy),
                        new MetricGroup(MetricType.VmCPUUsage),
                        new MetricGroup(MetricType.VmMemUsage)
                    } 
                },
                { 
                    MetricGrouping.ResourcesVM , new List<MetricGroup> 
                    {
                        new MetricGroup("VM", new List<MetricType>
                        { 
                            MetricType.VmCPUUsage, 
                            MetricType.VmMemUsage })
                        }
                },
                { 
                    MetricGrouping.ResourcesSessions, new List<MetricGroup> 
                    {
                        new MetricGroup(MetricType.ResponseTime),
                        new MetricGroup(MetricType.ActiveSessions),
                        new MetricGroup("Blocked Sessions", new List<MetricType>
                            { 
                                MetricType.BlockedSessions, 
                                MetricType.LeadBlockers, 
                                MetricType.TotalDeadlocks
                            }),
                        new MetricGroup(MetricType.PacketsSent),
                        new MetricGroup(MetricType.PacketsReceived),
                        new MetricGroup(MetricType.BatchesReceived)
                    } 
                },
                { 
                    MetricGrouping.ResourcesCPU, new List<MetricGroup>
                    {
                        new MetricGroup("CPU Usage", new List<MetricType>
                        { 
                            MetricType.CPUSQLServer, 
                            MetricType.CPUTotal 
                        }),
                        new MetricGroup(MetricType.ProcessorQueueLength),
                        new MetricGroup("Processor Time", new List<MetricType>
                        { 
                            MetricType.ProcessorTimePrivileged, 
                            MetricType.ProcessorTimeUser 
                        }),
                        new MetricGroup("Call Rates", new List<MetricType>
                        { 
                            MetricType.CallRatesCompiles, 
                            MetricType.CallRatesReCompiles, 
                            MetricType.BatchesReceived 
                        })
                    }
                },
                { 
                    MetricGrouping.ResourcesMemory, new List<MetricGroup>
                    {
                        new MetricGroup("Memory Usage", new List<MetricType>
                            { 
                                MetricType.MemorySQLUsed, 
                                MetricType.MemorySQLAllocated, 
                                MetricType.MemoryTotal 
                            }),
                        new MetricGroup(MetricType.Paging),
                        new MetricGroup(MetricType.HitRatioBufferCache),
                        new MetricGroup(MetricType.HitRatioProcedureCache),
                        new MetricGroup(MetricType.PageLifeExpectancy)
                    }
                },
                { 
                    MetricGrouping.ResourcesDisk, new List<MetricGroup>
                    {
                        new MetricGroup("SQL Server Physical I/O", new List<MetricType>
                            { 
                                MetricType.PageReadsPerSecond, 
                                MetricType.PageWritesPerSecond, 
                                MetricType.CheckpointWritesPerSecond, 
                                MetricType.LazyWriterWritesPerSecond, 
                                MetricType.ReadAheadPagesPerSecond
                            }),
                        new MetricGroup(MetricType.SQLServerPhysicalIOErrors),
                        new MetricGroup(MetricType.DiskReadsPerSecond),
                        new MetricGroup(MetricType.DiskTransfersPerSecond),
                        new MetricGroup(MetricType.DiskWritesPerSecond),
                        new MetricGroup(MetricType.DiskAverageTimePerRead),
                        new MetricGroup(MetricType.DiskAverageTimePerTransfer),
                        new MetricGroup(MetricType.DiskAverageTimePerWrite)
                    }
                }
            };
            
            // Chart layout for each chart grouping: a list of placeholders, each with a chart
            // type, an optional heading and the metrics it plots, with optional fill and line
            // colours. This instance serves SQL2008 and SQL2005, and it is the starting point for
            // the SQL2000 layout.
            var panelChart = new Dictionary<ChartGrouping, List<ChartPlaceHolder>>
            {
                {
                    ChartGrouping.CPU, new List<ChartPlaceHolder> {
                        new ChartPlaceHolder {
                            // Headings double as keys for ChartUnit, which matches on this exact
                            // text; renaming a heading without updating ChartUnit makes its unit
                            // fall back to an empty string. "SQL Server" is used under both CPU
                            // and Memory, and ChartUnit tells them apart by grouping.
                            Heading = "SQL Server",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.CPUTotal,
                                    Fill = true
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.CPUSQLServer,
                                    LineColor = "#A74A48",
                                }
                            },
                            ChartType = PanelChartType.Line
                        },
                        new ChartPlaceHolder {
                            Heading = "Queue Length",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    // Gauge placeholders set a Width, as here 80, while the line
                                    // charts in this table leave it unset.
                                    MetricType = MetricType.ProcessorQueueLength,
                                    FillColorStart = "#77BE71",
                                    FillColorEnd = "#CBFFC4",
                                    LineColor = "#4FFF38",
                                },
                            },
                            ChartType = PanelChartType.Gauge,
                            Width = 80
                        },
                        new ChartPlaceHolder {
                            Heading = "Batches/Trans",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.CallRatesTransactions,
                                    Fill = true,
                                    FillColorStart = "#EC4EB3",
                                    FillColorEnd = "#FFAAEF",
                                    LineColor = "#FF0CAA"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.BatchesReceived ,
                                    Fill = true,
                                    FillColorStart = "#EFBA50",
                                    FillColorEnd = "#FFE3BC",
                                    LineColor = "#FF9E0C"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.CallRatesCompiles ,
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.CallRatesReCompiles ,
                                    LineColor = "#39A030",
                                }
                            },
                            ChartType = PanelChartType.Line
                        }
                    }
                },
                {
                    ChartGrouping.Waits, new List<ChartPlaceHolder> {
                         new ChartPlaceHolder {
                            // The Waits chart has no heading, so ChartUnit returns an empty string
                            // for it. These six wait metrics are the ones swapped out for SQL2000
                            // below.
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.IOWaits,
                                    LineColor = "#507CD1"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.MemoryWaits,
                                    LineColor = "#E89B00"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.LockWaits2,
                                    LineColor = "#39A030"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.TransactionLogWaits,
                                    LineColor = "#E50091"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.OtherWaits,
                                    LineColor = "#6500A8"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.SignalWaits,
                                    LineColor = "#C1EDA4"
                                }
                            },
                            ChartType = PanelChartType.Line
                        }
                    }
                },
                {
                    ChartGrouping.Memory, new List<ChartPlaceHolder> {
                        new ChartPlaceHolder {
                            Heading = "SQL Server",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.MemoryTotal,
                                    Fill = true,
                                    FillColorStart = "#EFBA50",
                                    FillColorEnd = "#FFE3BC",
                                    LineColor = "#FF9E0C"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.MemorySQLAllocated,
                                    Fill = true,
                                    FillColorStart = "#77BE71",
                                    FillColorEnd = "#CBFFC4",
                                    LineColor = "#4FFF38"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.MemorySQLUsed,
                                    Fill = true
                                }
                            },
                            ChartType = PanelChartType.Line
                        },
                        new ChartPlaceHolder {
                            Heading = "Paging",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.Paging,
                                    Fill = true
                                }
                            },
                            ChartType = PanelChartType.Line
                        }
                    }
                },
                { 
                    ChartGrouping.Cache, new List<ChartPlaceHolder> {
                         new ChartPlaceHolder {
                            Heading = "Page Life Expectancy",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.PageLifeExpectancy,
                                    Fill = true
                                }
                            },
                            ChartType = PanelChartType.Line
                        },
                        new ChartPlaceHolder {
                            Heading = "DB/Proc Cache",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.BufferCacheFreePages,
                                    LineColor = null,
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.UsedDataMemory,
                                    LineColor = "#E89B00"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.LockOptimizerConnectionSortHashIndexMemory,
                                    LineColor = "#39A030"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.ProcedureCachePages,
                                    LineColor = "#E50091"
                                }
                            },
                            ChartType = PanelChartType.Line
                        },
                        new ChartPlaceHolder {
                            Heading = "Cache Hit Ratio",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.HitRatioBufferCache,
                                    LineColor = null,
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.HitRatioProcedureCache,
                                    Fill = true,
                                    FillColorStart = "#77BE71",
                                    FillColorEnd = "#CBFFC4",
                                    LineColor = "#4FFF38"
                                }
                            },
                            ChartType = PanelChartType.Gauge,
                            Width = 85
                        }
                    }
                },
                { 
                    ChartGrouping.Network, new List<ChartPlaceHolder> {
                        new ChartPlaceHolder {
                            Heading = "Response Time",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.ResponseTime,
                                    Fill = true,
                                    FillColorStart = "#77BE71",
                                    FillColorEnd = "#CBFFC4",
                                    LineColor = "#4FFF38"
                                }
                            },
                            ChartType = PanelChartType.Gauge,
                            Width = 85
                        },
                        new ChartPlaceHolder {
                            Heading = "Packets",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.PacketsReceived,
                                    LineColor = "#77BE71" ,
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.PacketsSent
                                }
                            },
                            ChartType = PanelChartType.Line
                        } 
                    }
                },
                {
                    ChartGrouping.Sessions, new List<ChartPlaceHolder> {
                        new ChartPlaceHolder {
                            Heading = "Clients",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.ClientComputers,
                                    FillColorStart = "#77BE71",
                                    FillColorEnd = "#CBFFC4",
                                    LineColor = "#4FFF38"
                                }
                            },
                            ChartType = PanelChartType.Gauge,
                            Width = 80
                        },
                        new ChartPlaceHolder {
                            Heading = "Active/Blocking",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.ActiveSessions,
                                    Fill = true
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.TotalDeadlocks ,
                                    LineColor = "#E50091",
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.BlockedSessions ,
                                    LineColor = "#39A030",
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.LeadBlockers ,
                                    LineColor = "#E89B00",
                                }
                            },
                            ChartType = PanelChartType.Line
                        }
                    }
                },
                {
                    ChartGrouping.Disk, new List<ChartPlaceHolder> {
                        new ChartPlaceHolder {
                            Heading = "Per Read/Write",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    // RequiresInstance is set only on the two disk charts, Per
                                    // Read/Write and IO.
                                    MetricType = MetricType.DiskAverageTimePerRead
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.DiskAverageTimePerWrite,
                                    LineColor = "#39A030",
                                }
                            },
                            ChartType = PanelChartType.Line,
                                RequiresInstance = true
                        },
                        new ChartPlaceHolder {
                            Heading = "IO",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.DiskWritesPerSecond,
                                    Fill = true,
                                    FillColorStart = "#39A030",
                                    LineColor = "#39A030",
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.DiskReadsPerSecond,
                                    Fill = true,
                                    FillColorStart = "#5E8ADB",
                                    LineColor = "#5E8ADB"
                                }
                            },
                            ChartType = PanelChartType.Line,
                                RequiresInstance = true
                        },
                        new ChartPlaceHolder {
                            Heading = "SQL Server Physical I/O",
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.CheckpointWritesPerSecond,
                                    LineColor = null,
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.LazyWriterWritesPerSecond,
                                    LineColor = "#36982E",
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.ReadAheadPagesPerSecond,
                                    LineColor = "#CE9300",
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.PageReadsPerSecond,
                                    LineColor = "#C90086",
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.PageWritesPerSecond,
                                    LineColor = "#5B0097",
                                }
                            },
                            ChartType = PanelChartType.Line
                        }
                    }
                },
                {
                    ChartGrouping.Databases, new List<ChartPlaceHolder> {
                        new ChartPlaceHolder {
                            // The only List placeholder in this table. It has no metrics and names
                            // the Asset controller's PanelDatabaseListAjax action as the source of
                            // its list data.
                            ChartType = PanelChartType.List,
                            Width = 150,
                            ListDataController = "Asset",
                            ListDataAction = "PanelDatabaseListAjax"
                        },
                        new ChartPlaceHolder {
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.TransactionsPerSecond,
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.LogFlushesPerSecond2
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.NumberReadsPerSecond
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.NumberWritesPerSecond
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.IoStallMSPerSecond
                                }
                            },
                            ChartType = PanelChartType.Line
                        }
                    }
                }
            };

            // Both keys get the same dictionary object, so SQL2005 and SQL2008 always show the
            // same layout.
            chartPanels.Add(SQLServerVersion.SQL2008, panelChart);
            chartPanels.Add(SQLServerVersion.SQL2005, panelChart);

            // The SQL2000 layout starts from DeepCopy of panelChart and then swaps only its Waits
            // list. The new list uses wait-time metrics named for database, extent, key, page, RID
            // and table, with the same six line colours in the same order.
            var sql2000Chart = Melretro.Newsfeed.Core.Utilities.DeepCopy<Dictionary<ChartGrouping, List<ChartPlaceHolder>>>(panelChart);
            sql2000Chart[ChartGrouping.Waits] = new List<ChartPlaceHolder> {
                        new ChartPlaceHolder {
                            Metrics = new List<MetricChartMeta> {
                                new MetricChartMeta {
                                    MetricType = MetricType.WaitTimeDatabase,
                                    LineColor = "#507CD1"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.WaitTimeExtent,
                                    LineColor = "#E89B00"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.WaitTimeKey,
                                    LineColor = "#39A030"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.WaitTimePage,
                                    LineColor = "#E50091"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.WaitTimeRID,
                                    LineColor = "#6500A8"
                                },
                                new MetricChartMeta {
                                    MetricType = MetricType.WaitTimeTable,
                                    LineColor = "#C1EDA4"
                                }
                            },
                            ChartType = PanelChartType.Line
                        }
                    };
            chartPanels.Add(SQLServerVersion.SQL2000, sql2000Chart);
        }

        /// <summary>
        /// Set once in the static constructor. The private setter stops callers from assigning a
        /// new dictionary, but the dictionary and its lists can still be changed in place.
        /// </summary>
        public static Dictionary<MetricGrouping, List<MetricGroup>> MetricGroupings { get; private set; }

        public static Names ResolveObjectName(this IDirectoryObject directoryObject)
        {
            return new Names
            {
                Alias = directoryObject.Alias,
                Name = directoryObject.Name
            };
        }

        /// <summary>
        /// Treats value as UTC and converts it to timeZone, or to the session's client zone when no
        /// zone is given. A value whose Kind is Local makes ConvertTimeFromUtc throw
        /// ArgumentException.
        /// </summary>
        public static DateTime ToClientLocalTime(this DateTime value, TimeZoneInfo timeZone = null)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(value, timeZone ?? SessionHandler.ClientTimeZoneInfo);
        }

        /// <summary>
        /// Turns stored story text into HTML for display. It HTML-encodes the text, replaces each
        /// kind of placeholder tag in turn with a link, and turns line breaks into &lt;br/&gt;.
        /// Object, post, comment and info tags link by their own id, metric tags need story for its
        /// Vars and ids, and ObjectList tags link to a directory list of objectList without the
        /// current user.
        /// </summary>
        public static string UpdatePlaceholderTags(this string value, List<int> objectList = null, Story story = null)
        {
            // @[1:Application Name]
            // @[2:Asset Name]
            // @[28:Editor Name with Quote]'s
            // @[60:Editor Name with (Parentheses)]'s
            // @[123456:User Name with ()']*!#

            var uh = new UrlHelper(HttpContext.Current.Request.RequestContext);

            // Encoding runs before the tags become links, so markup characters typed in the text
            // show as text while the links added afterwards stay real markup. HtmlEncode leaves
            // the tag characters @ [ ] : ( ) $ alone, so the patterns still match; a quote in a
            // name is encoded and still displays as a quote.
            value = HttpUtility.HtmlEncode(value);

            // The route value is the literal text ${Id}. UrlDecode below undoes any escaping
            // UrlHelper applied, so the pattern again holds the regex substitution ${Id}. For
            // "@[2:Asset Name]" the result is a link to the Feed action with id 2, order 1 and
            // feed 2, reading "Asset Name".
            var objectUrl = uh.Action("Feed", "Feed", new { id = "${Id}", order = 1, feed = 2 });
            objectUrl = String.Format(REGEXPLACEHOLDERLINK, objectUrl);
            value = objectRegex.Replace(value, HttpUtility.UrlDecode(objectUrl));

            // Metric tags cannot use a fixed replacement pattern because each needs its own alert
            // lookup, so a match evaluator builds every link. The evaluator reads story, so any
            // text with a metric tag needs a non-null story.
            value = metricRegex.Replace(value, m =>
                                              {
                                                  // Parses story.Vars as XML and takes the single Var
                                                  // element whose name attribute is '$' plus the tag's
                                                  // Metric, then parses its value as an integer alert
                                                  // id. Single throws when no Var or more than one
                                                  // matches, and Int32.Parse throws on a non-number.
                                                  // For the tag "@[$m1:CPU]" it looks for a Var named
                                                  // "$m1".
                                                  var metric = XDocument.Parse(story.Vars)
                                                      .Descendants("Var")
                                                      .Where(v => v.Attribute("name").Value == "$" + m.Groups["Metric"].Value)
                                                      .Select(v => Int32.Parse(v.Value)).Single();
                                                  // The story's ApplicationId and ToUserId are passed
                                                  // as the application id and the asset id.
                                                  var url = GetAlertMetricUrl(uh, story.ApplicationId, story.ToUserId, metric);

                                                  // An alert with no linked page keeps just the tag's
                                                  // name, already HTML-encoded, as plain text.
                                                  if (url == null)
                                                      return m.Groups["Name"].Value;

                                                  return String.Format(PLACEHOLDERLINK, url, m.Groups["Name"].Value);
                                              });

            // Post and comment tags both link to the Story page filtered to comments, with the
            // tag's id as the story id.
            objectUrl = uh.Action("Story", "Story", new { id = "${Id}", filter = StoryFilter.Comments });
            objectUrl = String.Format(REGEXPLACEHOLDERLINK, objectUrl);
            value = postRegex.Replace(value, HttpUtility.UrlDecode(objectUrl));

            objectUrl = uh.Action("Story", "Story", new { id = "${Id}", filter = StoryFilter.Comments });
            objectUrl = String.Format(REGEXPLACEHOLDERLINK, objectUrl);
            value = commentRegex.Replace(value, HttpUtility.UrlDecode(objectUrl));

            // Info tags link to the same Feed page as object tags, with tab 1 added.
            objectUrl = uh.Action("Feed", "Feed", new { id = "${Id}", order = 1, feed = 2, tab = 1 });
            objectUrl = String.Format(REGEXPLACEHOLDERLINK, objectUrl);
            value = infoRegex.Replace(value, HttpUtility.UrlDecode(objectUrl));

            // A null objectList becomes an empty array, so the URL is the Directory List action
            // followed by a bare '?'.
            objectUrl = BuildDirectoryListUrl(objectList == null ? new int[] { } : objectList.ToArray(), uh);
            objectUrl = String.Format(REGEXPLACEHOLDERLINK, objectUrl);
            value = listRegex.Replace(value, HttpUtility.UrlDecode(objectUrl));

            // This runs last so the inserted <br/> tags are not HTML-encoded. Only '\n' is
            // replaced, so any '\r' before it stays in place.
            return value.Replace("\n", "<br/>");
        }

        /// <summary>
        /// Maps an alert id to the page that shows its cause, or returns null when the id is not a
        /// defined AlertType or has no page. Resource alerts go to the Resources page, and blocking
        /// and transaction alerts go to a filtered sessions list. Connection and response alerts go
        /// to the Sessions dashboard, service and job alerts to the Services page, and
        /// version-store and tempdb alerts to the tempdb database page.
        /// </summary>
        public static string GetAlertMetricUrl(UrlHelper urlHelper, int applicationId, int assetid, int metricId)
        {
            // Enum.IsDefined with an int checks the numeric value, so an id matching no AlertType
            // member returns null here rather than reaching the switch.
            if (!Enum.IsDefined(typeof(AlertType), metricId))
                return null;

            var alertType = (AlertType)metricId;

            switch (alertType)
            {
                // These cases cast the alert to MetricType by its number. Each therefore relies on
                // the MetricType with that same value appearing in some MetricGroupings group, or
                // First in GetResourcesUrl throws.
                case AlertType.SQLCPUUsagePct:
                case AlertType.ReadWriteErrors:
                case AlertType.OSMemoryUsagePct:
                case AlertType.OSMemoryPagesPerSecond:
                case AlertType.OSCPUUsagePct:
                case AlertType.OSCPUPrivilegedTimePct:
                case AlertType.OSUserCPUUsagePct:
                case AlertType.OSCPUProcessorQueueLength:
                case AlertType.OSDiskPhysicalDiskTimePct:
                case AlertType.ProcCacheHitRatio:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, null, (MetricType)alertType);
                // Memory usage picks the ResourcesMemory grouping directly and selects no metric.
                // The cases after it map to a named MetricType instead of a numeric cast.
                case AlertType.SQLMemoryUsagePct:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, MetricGrouping.ResourcesMemory, null);
                case AlertType.PageLifeExpectancy:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, null, MetricType.PageLifeExpectancy);
                case AlertType.DiskReadsPerSecond:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, null, MetricType.DiskReadsPerSecond);
                case AlertType.DiskTransfersPerSecond:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, null, MetricType.DiskTransfersPerSecond);
                case AlertType.DiskWritesPerSecond:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, null, MetricType.DiskWritesPerSecond);
                case AlertType.AverageDiskMillisecondsPerRead:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, null, MetricType.DiskAverageTimePerRead);
                case AlertType.AverageDiskMillisecondsPerTransfer:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, null, MetricType.DiskAverageTimePerTransfer);
                case AlertType.AverageDiskMillisecondsPerWrite:
                    return GetResourcesUrl(urlHelper, applicationId, assetid, null, MetricType.DiskAverageTimePerWrite);
                // Blocking, blocked and deadlock alerts open the sessions list with different
                // filters. Long transactions open the active list, and tempdb usage opens the
                // active list searched for "tempdb".
                case AlertType.BlockingAlert:
                    return GetSessionsListUrl(urlHelper, applicationId, assetid, SessionsFilter.Blocking);
                case AlertType.BlockedSessions:
                    return GetSessionsListUrl(urlHelper, applicationId, assetid, SessionsFilter.Blocked);
                case AlertType.Deadlock:
                    return GetSessionsListUrl(urlHelper, applicationId, assetid, SessionsFilter.BlockingChain);
                case AlertType.OldestOpenTransMinutes:
                case AlertType.LongRunningVersionStoreTransaction:
                    return GetSessionsListUrl(urlHelper, applicationId, assetid, SessionsFilter.Active);
                case AlertType.SessionTempdbSpaceUsage:
                    return GetSessionsListUrl(urlHelper, applicationId, assetid, SessionsFilter.Active, "tempdb");
                case AlertType.UserConnectionPct:
                case AlertType.ServerResponseTime:
                case AlertType.ClientComputers:
                    // Also a numeric cast: GetSessionsUrl must find that MetricType in
                    // MetricGroupings, or First throws.
                    return GetSessionsUrl(urlHelper, applicationId, assetid, (MetricType)alertType);
                case AlertType.AgentServiceStatus:
                case AlertType.SqlServiceStatus:
                case AlertType.DtcServiceStatus:
                case AlertType.FullTextServiceStatus:
                    return GetServicesUrl(urlHelper, applicationId, assetid, ServicesActiveTab.Alerts, JobsView.All);
                case AlertType.BombedJobs:
                    return GetServicesUrl(urlHelper, applicationId, assetid, ServicesActiveTab.Agent, JobsView.Failed);
                case AlertType.LongJobs:
                case AlertType.LongJobsMinutes:
                    return GetServicesUrl(urlHelper, applicationId, assetid, ServicesActiveTab.Agent, JobsView.Running);
                case AlertType.JobCompletion:
                    return GetServicesUrl(urlHelper, applicationId, assetid, ServicesActiveTab.Agent, JobsView.All);
                case AlertType.VersionStoreGenerationRatio:
                case AlertType.VersionStoreSize:
                case AlertType.TempdbContention:
                    return GetDatabaseUrl(urlHelper, applicationId, assetid, "tempdb");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the Resources page URL for one asset, with the grouping, the selected metric and
        /// the configured default interval in minutes. When metricGrouping is given, ?? skips the
        /// search, so metricType may be null. Otherwise metricType must be set, and the grouping is
        /// the first one whose groups contain it; for example, DiskReadsPerSecond is only in
        /// ResourcesDisk.
        /// </summary>
        private static string GetResourcesUrl(UrlHelper urlHelper, int appId, int assetId, MetricGrouping? metricGrouping, MetricType? metricType)
        {
            var grouping = metricGrouping ?? MetricGroupings
                .Where(g => g.Value
                    .SelectMany(s => s.Metrics)
                    .Contains(metricType.Value))
                .Select(g => g.Key)
                .First();
            return urlHelper.Action("Resources", "Asset", new { appId, assetId, grouping, selectedMetric = metricType, interval = Settings.Default.AssetMetricDefaultIntervalMinutes });
        }

        /// <summary>
        /// Works like GetResourcesUrl but always searches, and opens the Sessions dashboard tab at
        /// the first grouping that holds metricType, passed as its integer value. ResponseTime, for
        /// instance, sits in three groupings, and the result is whichever one the dictionary
        /// enumerates first.
        /// </summary>
        private static string GetSessionsUrl(UrlHelper urlHelper, int appId, int assetId, MetricType metricType)
        {
            return urlHelper.Action("Index", "Sessions", new
            {
                appId,
                assetId,
                tab = SessionsActiveTab.Dashboard,
                grouping = (int)MetricGroupings
                .Where(g => g.Value
                    .SelectMany(s => s.Metrics)
                    .Contains(metricType))
                .Select(g => g.Key)
                .First(),
                selectedMetric = metricType,
                interval = Settings.Default.AssetMetricDefaultIntervalMinutes
            });
        }

        /// <summary>
        /// Opens the sessions list at page 1, with the filter as its integer value and an optional
        /// search text.
        /// </summary>
        private static string GetSessionsListUrl(UrlHelper urlHelper, int appId, int assetId, SessionsFilter type, string searchText = null)
        {
            return urlHelper.Action("List", "Sessions", new { appId, assetId, type = (int)type, page = 1, searchText });
        }

        private static string GetServicesUrl(UrlHelper urlHelper, int appId, int assetId, ServicesActiveTab tab, JobsView? jobsView)
        {
            // alertStatus is the literal string "null", not a null value, so it always appears in the
            // generated URL.
            return urlHelper.Action("Services", "Services", new { appId, assetId, tab, alertStatus = "null", jobStatus = jobsView ?? JobsView.All, page = 1, searchText = String.Empty });
        }

        /// <summary>
        /// Opens one database's item page by name with state 0; the alert cases above pass
        /// "tempdb".
        /// </summary>
        private static string GetDatabaseUrl(UrlHelper urlHelper, int appId, int assetId, string dbName)
        {
            return urlHelper.Action("Item", "Databases", new { appId, assetId, state = 0, dbName });
        }

        /// <summary>
        /// Builds an HTML sentence naming who likes something. The current user is "You", a single
        /// other person is a link to their feed named by their HTML-encoded alias, and two or more
        /// others become one link reading "N others" to the directory list. Returns null for no
        /// ids.
        /// </summary>
        public static string ParseToLikeHTML(this IEnumerable<int> currents)
        {
            if (currents.Count() == 0)
                return null;

            // Duplicates are dropped first, so the counts and Single below see each id once.
            // ToList also stops the sequence being enumerated afresh on every pass.
            currents = currents.Distinct().ToList();
            var uh = new UrlHelper(HttpContext.Current.Request.RequestContext);

            string cntString = String.Empty;
            bool isCurrentMemberInList =
                currents.Any(l => l == SessionHandler.CurrentUserId);
            // Counts people other than the current user. For ids {7, 3, 3} with current user 7,
            // Distinct gives {7, 3}, the flag is true and the count is 1, giving "You and <a>alias
            // of 3</a> like this."
            int currentcnt = currents.Count() - (isCurrentMemberInList ? 1 : 0);

            if (isCurrentMemberInList) cntString = "You";

            if (isCurrentMemberInList && currentcnt > 0)
                cntString += " and ";

            if (currentcnt == 1)
            {
                // When the count is 1, exactly one id differs from the current user, so Single
                // finds exactly one.
                int objid = currents.Where(c => c != SessionHandler.CurrentUserId).Single();

                cntString += String.Format("<a href='{1}' class='ui-link' rel='external'>{0}</a>",
                                           HttpUtility.HtmlEncode(UIProcess.GetObjectName(objid).Alias),
                                           uh.Action("Feed", "Feed",
                                                     new { id = objid, order = 1, feed = 2 }));
            }
            else if (currentcnt > 1)
            {
                cntString += BuildDirectoryListLink(currents, uh);
            }

            // "likes" is used only when the current user is absent and one other person remains;
            // "You like this." and "5 others like this." keep "like".
            cntString += String.Format(" like{0} this.", (!isCurrentMemberInList && currentcnt == 1 ? "s" : ""));
            return cntString;
        }

        /// <summary>
        /// Follows the same sentence scheme as ParseToLikeHTML, ending in "is following" or "are
        /// following" plus objectName. For ids {4, 9} and current user 2 it gives "&lt;a&gt;2
        /// others&lt;/a&gt; are following this.", and an empty array returns null.
        /// </summary>
        public static string ParseToFollowHTML(this int[] currents, string objectName = "this")
        {
            if (currents.Length == 0)
                return null;

            var currentsList = currents.Distinct().ToList();
            var uh = new UrlHelper(HttpContext.Current.Request.RequestContext);

            string cntString = string.Empty;
            bool isCurrentMemberInList =
                currentsList.Any(l => l == SessionHandler.CurrentUserId);
            int currentcnt = currentsList.Count() - (isCurrentMemberInList ? 1 : 0);

            if (isCurrentMemberInList) cntString = "You";

            if (isCurrentMemberInList && currentcnt > 0)
                cntString += " and ";

            if (currentcnt == 1)
            {
                int objid = currentsList.Where(c => c != SessionHandler.CurrentUserId).Single();

                cntString += String.Format("<a href='{1}' class='ui-link' rel='external'>{0}</a>",
                                           HttpUtility.HtmlEncode(UIProcess.GetObjectName(objid).Alias),
                                           uh.Action("Feed", "Feed",
                                                     new { id = objid, order = 1, feed = 2 }));
            }
            else if (currentcnt > 1)
            {
                cntString += BuildDirectoryListLink(currentsList, uh);
            }

            cntString += String.Format(" {0} following {1}.", (!isCurrentMemberInList && currentcnt == 1 ? "is" : "are"), objectName);
            return cntString;
        }

        /// <summary>
        /// The link text is the number of ids other than the current user, so {7, 3, 5} with
        /// current user 7 reads "2 others". The link target is BuildDirectoryListUrl for the same
        /// ids.
        /// </summary>
        private static string BuildDirectoryListLink(IEnumerable<int> currents, UrlHelper urlHelper)
        {
            return string.Format("<a href='{1}' class='ui-link' rel='external'>{0} others</a>",
                                                   currents.Count(c => c != SessionHandler.CurrentUserId), BuildDirectoryListUrl(currents, urlHelper));
        }

        /// <summary>
        /// Builds the Directory List action URL with one id parameter per id other than the current
        /// user. For {3, 7, 9} with current user 7 it gives the action URL followed by
        /// "?id=3&amp;id=9"; with no other ids, only "?" follows.
        /// </summary>
        private static string BuildDirectoryListUrl(IEnumerable<int> currents, UrlHelper urlHelper)
        {
            var url = String.Join("&", currents
                        .Where(c => c != SessionHandler.CurrentUserId)
                        .Select(c => "id=" + c)
                        .ToArray());
            return string.Format("{0}?{1}", urlHelper.Action("List", "Directory"), url);
        }

        /// <summary>
        /// Returns a short label for when something was refreshed, relative to currentTime: a time
        /// of day on the same day, "Yesterday", or the weekday name. Only the time-of-day branch
        /// converts to the client's zone; the day checks and the weekday use the values as passed.
        /// </summary>
        public static string RefreshDisplayTime(this DateTime refreshTime, DateTime currentTime)
        {
            var duration = currentTime.Subtract(refreshTime);

            string displayTime;

            // A different day of the month counts as another day even when the times are under 24
            // hours apart. A refresh at 23:50 with current time 00:10 the next day gives Days 0,
            // but the days differ, so the label is "Yesterday".
            if (duration.Days > 0 || refreshTime.Day != currentTime.Day)
            {
                // A refresh on the 10th with current time on the 13th gives Days 3, and 10 does
                // not equal 12, so the label is the weekday name, formatted in the current
                // culture.
                if (duration.Days == 0 || refreshTime.Day == currentTime.AddDays(-1).Day)
                    displayTime = "Yesterday";
                else
                    displayTime = String.Format("{0:dddd}", refreshTime);
            }
            else
            {
                // For the same day, "h:mm tt" gives for example "9:05 PM" in an English culture,
                // from the value converted to the session's client zone.
                displayTime = String.Format("{0:h:mm tt}", ToClientLocalTime(refreshTime));
            }

            return displayTime;
        }

        /// <summary>
        /// Returns the display suffix for a metric's values: percent, per second, seconds,
        /// milliseconds or megabytes. Any metric not listed, such as session counts, gets an empty
        /// string.
        /// </summary>
        public static string Unit(this MetricType type)
        {
            switch (type)
            {
                case MetricType.CPUSQLServer:
                case MetricType.CPUTotal:
                case MetricType.DiskBusy:
                case MetricType.HitRatioBufferCache:
                case MetricType.HitRatioProcedureCache:
                case MetricType.ProcessorTimePrivileged:
                case MetricType.ProcessorTimeUser:
                case MetricType.VmMemUsage:
                case MetricType.VmCPUUsage:
                    return "%";
                case MetricType.CheckpointWritesPerSecond:
                case MetricType.LazyWriterWritesPerSecond:
                case MetricType.PageReadsPerSecond:
                case MetricType.PageWritesPerSecond:
                case MetricType.ReadAheadPagesPerSecond:
                case MetricType.DiskReadsPerSecond:
                case MetricType.DiskTransfersPerSecond:
                case MetricType.DiskWritesPerSecond:
                    return "/s";
                case MetricType.PageLifeExpectancy:
                    return "s";
                case MetricType.ResponseTime:
                case MetricType.DiskAverageTimePerRead:
                case MetricType.DiskAverageTimePerTransfer:
                case MetricType.DiskAverageTimePerWrite:
                    return "ms";
                case MetricType.MemorySQLAllocated:
                case MetricType.MemorySQLUsed:
                case MetricType.MemoryTotal:
                    return "MB";
                case MetricType.Paging:
                    return "/s";
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns the axis unit text for a panel chart, chosen by its heading from the static
        /// constructor's layout. The heading must match exactly, and a null or unlisted heading
        /// such as "Queue Length" or "Clients" gives an empty string.
        /// </summary>
        public static string ChartUnit(ChartGrouping grouping, string chartTitle)
        {
            switch (chartTitle)
            {
                // "SQL Server" is a heading under both the CPU and Memory groupings, so grouping
                // decides between a usage percentage and megabytes; any grouping other than CPU
                // gets "MB".
                case "SQL Server":
                    return grouping == ChartGrouping.CPU ? "usage %" : "MB";
                case "Batches/Trans":
                    return "per second";
                case "Paging":
                    return "per second";
                case "Page Life Expectancy":
                    return "seconds";
                case "DB/Proc Cache":
                    return "MB";
                case "Response Time":
                    return "milliseconds";
                case "Packets":
                    return "per second";
                case "Per Read/Write":
                    return "milliseconds";
                case "IO":
                    return "per second";
                case "SQL Server Physical I/O":
                    return "per second";
                default:
                    return "";
            }
        }

        /// <summary>
        /// True when either string is a prefix of the other, using the current culture's
        /// comparison. "abc" and "ab" are similar, "abc" and "abd" are not, and an empty string is
        /// similar to any string.
        /// </summary>
        public static bool Similar(this string value1, string value2)
        {
            return value1.StartsWith(value2) || value2.StartsWith(value1);
        }

        /// <summary>
        /// Maps the favorite's ObjectType text to a directory object type. Only the exact,
        /// case-sensitive names Application, User and Asset are accepted; anything else throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DataModel.DirectoryObjectType ConvertObjectType(this MelretroModel.Favorite favorite)
        {
            switch (favorite.ObjectType)
            {
                case "Application":
                    return DataModel.DirectoryObjectType.Application;
                case "User":
                    return DataModel.DirectoryObjectType.User;
                case "Asset":
                    return DataModel.DirectoryObjectType.Asset;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        /// <summary>
        /// Enum.TryParse here is case-sensitive and also accepts a numeric string, even one that
        /// names no member. Text that fails to parse throws ArgumentOutOfRangeException.
        /// </summary>
        public static DataModel.ObjectType ConvertObjectTypeFromString(this MelretroModel.Favorite favorite)
        {
            DataModel.ObjectType result;
            if (!Enum.TryParse(favorite.ObjectType, out result))
                throw new ArgumentOutOfRangeException();

            return result;
        }

        /// <summary>
        /// Returns the member named exactly by valueToParse, or defaultValue when no member has
        /// that name. Enum.IsDefined with a string matches names case-sensitively, so a lower-case
        /// name or a numeric string falls back to the default. T must be an enum and valueToParse
        /// must be non-null, or IsDefined throws.
        /// </summary>
        public static T EnumParseWithDefault<T>(string valueToParse, T defaultValue)
        {
            T result = defaultValue;
            if (Enum.IsDefined(typeof(T), valueToParse))
                result = (T)Enum.Parse(typeof(T), valueToParse);

            return result;
        }

        public static string Sanitize(this string value)
        {
            // The text is stored as typed: UpdatePlaceholderTags encodes it when shown.
            return value;
        }

        /// <summary>
        /// Builds the error shown to the user. By default the title is "Oops!" with the exception's
        /// own message; a BrokerException, including any subclass, instead gets a fixed
        /// communication-lost message naming the configured news service endpoint.
        /// </summary>
        public static ExceptionMessage Interpret(this Exception exception)
        {
            var exMessage = new ExceptionMessage();
            exMessage.Title = "Oops!";
            exMessage.Message = exception.Message;

            if (exception is BrokerException)
            {
                exMessage.Title = "Communication Lost";
                exMessage.Message = String.Format("Unable to establish communication with the SQLdm Mobile & Newsfeed Service at {0}. Ensure that the SQLdm Mobile & Newsfeed Service is running.",
                                    Melretro.SQLdm.Mobile.Properties.Settings.Default.NewsServiceEndpoint);
            }

            return exMessage;
        }

        /// <summary>
        /// Shortens text to about maxLength characters. Without FinishWord it cuts mid-word. With
        /// FinishWord it cuts at the last space at or before maxLength, or, with
        /// AllowLastWordToGoOverMaxLength, at the first space at or after it. The ellipsis is added
        /// only when something was cut, and AllowLastWordToGoOverMaxLength has no effect without
        /// FinishWord.
        /// </summary>
        public static string TruncateString(string valueToTruncate, int maxLength, TruncateOptions options)
        {
            if (valueToTruncate==null)
            {
                return "";
            }

            if (valueToTruncate.Length <= maxLength)
            {
                return valueToTruncate;
            }

            bool includeEllipsis = (options & TruncateOptions.IncludeEllipsis) == TruncateOptions.IncludeEllipsis;
            bool finishWord = (options & TruncateOptions.FinishWord) == TruncateOptions.FinishWord;
            bool allowLastWordToGoOverMaxLength = (options & TruncateOptions.AllowLastWordToGoOverMaxLength) == TruncateOptions.AllowLastWordToGoOverMaxLength;

            string truncateTarget = valueToTruncate;

            // The ellipsis takes one character of the limit, so maxLength must then be at least 1,
            // or the LastIndexOf below throws on a negative start index.
            if (includeEllipsis) { maxLength--; }

            // Searches backward from index maxLength, so a space exactly at maxLength counts. For
            // "the quick brown fox" and a limit of 10 it finds the space at 9; only the plain
            // FinishWord branch uses the result.
            int lastIndexOfWordBreak = truncateTarget.LastIndexOf(" ", maxLength, StringComparison.CurrentCultureIgnoreCase);

            // With a limit of 10 and no FinishWord the result is "the quick ", keeping its
            // trailing space, because Remove keeps the first 10 characters.
            if (!finishWord)
            {
                // can split in middle of word.
                truncateTarget = truncateTarget.Remove(maxLength);
            }
            else if (allowLastWordToGoOverMaxLength)
            {
                // For "the quick brown fox" and a limit of 10, the first space at or after index
                // 10 is at 15, giving "the quick brown"; with no later space the text is left
                // whole.
                int firstIndexOfWordBreak = truncateTarget.IndexOf(" ", maxLength, StringComparison.CurrentCultureIgnoreCase);

                if (firstIndexOfWordBreak != -1)
                {
                    truncateTarget = truncateTarget.Remove(firstIndexOfWordBreak);
                }
            }
            else
            {
                // Gives "the quick" for the example. With no space at all, the text stays whole
                // and so gets no ellipsis.
                if (lastIndexOfWordBreak > -1)
                {
                    truncateTarget = truncateTarget.Remove(lastIndexOfWordBreak);
                }
            }

            // The length test keeps "..." off text that ended up whole. With IncludeEllipsis and
            // FinishWord at a limit of 10, the limit becomes 9, the space at 9 is found, and the
            // result is "the quick...".
            if (includeEllipsis && truncateTarget.Length < valueToTruncate.Length)
            {
                truncateTarget += "...";
            }

            return truncateTarget;
        }

        /// <summary>
        /// Maps asset status to alert status; Maintenance and any status not listed both show as
        /// Normal.
        /// </summary>
        public static AlertStatus ToAlertStatus(this AssetStatus status)
        {
            switch (status)
            {
                case AssetStatus.Maintenance:
                case AssetStatus.Normal:
                    return AlertStatus.Normal;
                case AssetStatus.Information:
                    return AlertStatus.Informational;
                case AssetStatus.Warning:
                    return AlertStatus.Warning;
                case AssetStatus.Critical:
                    return AlertStatus.Critical;
                default:
                    return AlertStatus.Normal;
            }
        }

        /// <summary>
        /// Null gives an empty string; otherwise FileSize formats the byte count in the current UI
        /// culture.
        /// </summary>
        public static string GetFileSizeString(this decimal? size)
        {
            if (size == null)
                return string.Empty;
            else
            {
                return new FileSize { Bytes = size.Value }.AsString(CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// Renders a short label as a 95 by 32 pixel PNG. The loop first finds where the text,
        /// ignoring '-' and ' ', grows wider than one 75-unit line, and inserts one space there so
        /// DrawString can break onto a second line. Text that never grows that wide is drawn
        /// unchanged.
        /// </summary>
        public static ImageData ConvertTextToImage(string value)
        {
            string tempString = string.Empty;
            int specialCharCounter = 0;
            // The loop walks a character array copied from value before any Insert, and it breaks
            // right after the first Insert, so at most one space is added.
            foreach (char c in value.ToCharArray())
            {
                if (c == '-' || c == ' ')
                    specialCharCounter++;
                else
                {
                    tempString += c;

                    // When the run of plain characters no longer fits the 75-unit line, a space is
                    // forced in to let the text wrap onto a second line.
                    if (MeasureWidth(tempString) > 75)
                    {
                        // The overflowing character's position in value counts the plain
                        // characters before it and the skipped '-' and ' '; the space goes there.
                        value = value.Insert(tempString.Length - 1 + specialCharCounter, " ");
                        break;
                    }
                }
            }

            ImageData imageData = new ImageData();

            imageData.ImageType = Melretro.Newsfeed.Shared.DataModel.ImageType.Png;

            // The bitmap is 95 by 32 pixels; the text is 11-unit, centred, dark grey sans-serif, at
            // most two lines, cut with an ellipsis beyond that.
            using (var bitmap = new System.Drawing.Bitmap(95, 32))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            using (var format = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Center, Trimming = System.Drawing.StringTrimming.EllipsisCharacter })
            using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 84, 84, 84)))
            using (MemoryStream stream = new MemoryStream())
            {
                // 120 dpi horizontally and 96 dpi vertically: the 75-unit line fills the 95 pixels.
                graphics.ScaleTransform(120f / 96f, 1f);
                graphics.DrawString(value, TextFont, brush, new System.Drawing.RectangleF(0, 0, 75, 32), format);
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                imageData.Data = stream.ToArray();
            }
            return imageData;
        }

        /// <summary>
        /// The font labels are measured and drawn with: measuring and drawing must use the same
        /// settings, or the wrap check in ConvertTextToImage will not match what gets rendered.
        /// </summary>
        private static readonly System.Drawing.Font TextFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 11, System.Drawing.GraphicsUnit.Pixel);
        /// <summary>
        /// One Graphics object on a 1 by 1 bitmap serves every width measurement, so a measurement
        /// does not need a bitmap of its own.
        /// </summary>
        private static readonly System.Drawing.Graphics TextMeasure = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));

        /// <summary>
        /// The lock makes concurrent requests take turns on the one shared Graphics object.
        /// </summary>
        private static float MeasureWidth(string value)
        {
            lock (TextMeasure) return TextMeasure.MeasureString(value, TextFont).Width;
        }

        /// <summary>
        /// Builds dropdown items for every member of TEnum. Value is the member's number as text,
        /// Text is its description from GetEnumDescription, and Selected is true where the member's
        /// name equals enumObj's. The Int32 cast unboxes, so TEnum must have an int underlying
        /// type. The query is lazy and runs again on each enumeration; a member with value 2 gets
        /// Value "2".
        /// </summary>
        public static IEnumerable<SelectListItem> ToSelectList<TEnum>(this TEnum enumObj)
        {
            var values = from TEnum e in Enum.GetValues(typeof(TEnum))
                         select new
                         {
                             ID = e,
                             Name = Melretro.Newsfeed.Core.Utilities.GetEnumDescription(e)
                         };

            Type t = typeof(TEnum);
            return from e in values
                   select new SelectListItem { Value = ((Int32)Enum.Parse(t, e.ID.ToString())).ToString(), Selected = (e.ID.ToString() == enumObj.ToString()), Text = e.Name };
        }

        /// <summary>
        /// Describes the large form factor chart span in hours from the configured minutes, taking
        /// only TimeSpan.Hours. 90 minutes gives "1 hours ", and 1500 minutes, a day and an hour,
        /// also gives "1 hours ". The trailing space is part of the text.
        /// </summary>
        public static string GetLargeFormFactorInterval()
        {
            var intervalMinutes = Settings.Default.LargeFormFactorPanelChartIntervalMinutes;
            var timeSpan = new TimeSpan(0, intervalMinutes, 0);
            return String.Format("{0} hours ", timeSpan.Hours);
        }

        public static string GetHelpRootUrl()
        {
            const string defaultHelpRootUrl = "http://www.docs.example/Help/News Feed/{0}/Mobile/Advanced/Content/";
            var intermediateUrl = Melretro.SQLdm.Mobile.Properties.Settings.Default.HelpRootUrl;
            if (!intermediateUrl.Contains("{0}"))
            {
                intermediateUrl = defaultHelpRootUrl;
            }
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            string verStr = string.Format("{0}-{1}", ver.Major, ver.Minor);
            return String.Format(intermediateUrl, verStr);

        }
    }
}

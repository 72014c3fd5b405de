namespace Melretro.SQLdm.Mobile.Properties {
    /// <summary>
    ///   The application's settings; web.config's applicationSettings section overrides each default.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int ApplicationDashboardPageSize {
            get {
                return ((int)(this["ApplicationDashboardPageSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int AssetAgentJobHistorySize {
            get {
                return ((int)(this["AssetAgentJobHistorySize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int AssetAgentJobsCacheSeconds {
            get {
                return ((int)(this["AssetAgentJobsCacheSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int AssetAgentJobsPageSize {
            get {
                return ((int)(this["AssetAgentJobsPageSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int AssetAlertsCacheSeconds {
            get {
                return ((int)(this["AssetAlertsCacheSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int AssetDashboardDataCacheMinutes {
            get {
                return ((int)(this["AssetDashboardDataCacheMinutes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int AssetDatabaseFilesCacheSeconds {
            get {
                return ((int)(this["AssetDatabaseFilesCacheSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int AssetDatabasesCacheSeconds {
            get {
                return ((int)(this["AssetDatabasesCacheSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int AssetDatabasesPageSize {
            get {
                return ((int)(this["AssetDatabasesPageSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int AssetMetricDataCacheMinutes {
            get {
                return ((int)(this["AssetMetricDataCacheMinutes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int AssetMetricDefaultIntervalMinutes {
            get {
                return ((int)(this["AssetMetricDefaultIntervalMinutes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int AssetOverviewRefreshIntervalSeconds {
            get {
                return ((int)(this["AssetOverviewRefreshIntervalSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("45")]
        public int AssetOverviewTimeoutSeconds {
            get {
                return ((int)(this["AssetOverviewTimeoutSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int AssetSessionsCacheSeconds {
            get {
                return ((int)(this["AssetSessionsCacheSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SELECT @@SERVERNAME AS ServerName, @@VERSION AS Version")]
        public string DemoQueryTemplate01 {
            get {
                return ((string)(this["DemoQueryTemplate01"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SELECT name, state_desc FROM sys.databases")]
        public string DemoQueryTemplate02 {
            get {
                return ((string)(this["DemoQueryTemplate02"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SELECT session_id, status, login_name FROM sys.dm_exec_sessions")]
        public string DemoQueryTemplate03 {
            get {
                return ((string)(this["DemoQueryTemplate03"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DemoUserName {
            get {
                return ((string)(this["DemoUserName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DemoUserPassword {
            get {
                return ((string)(this["DemoUserPassword"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int DirectoryPageSize {
            get {
                return ((int)(this["DirectoryPageSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int DisksDataCacheMinutes {
            get {
                return ((int)(this["DisksDataCacheMinutes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int FeedCursorSize {
            get {
                return ((int)(this["FeedCursorSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int FeedPageSize {
            get {
                return ((int)(this["FeedPageSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HelpRootUrl {
            get {
                return ((string)(this["HelpRootUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("240")]
        public int HistoricalTimespanInMinutes {
            get {
                return ((int)(this["HistoricalTimespanInMinutes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsInDemoMode {
            get {
                return ((bool)(this["IsInDemoMode"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int LargeFormFactorPanelChartIntervalMinutes {
            get {
                return ((int)(this["LargeFormFactorPanelChartIntervalMinutes"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("786432")]
        public int LargeFormFactorResolution {
            get {
                return ((int)(this["LargeFormFactorResolution"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public int LastRunQueryCacheSeconds {
            get {
                return ((int)(this["LastRunQueryCacheSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("/Help/")]
        public string LocalHelpRootUrl {
            get {
                return ((string)(this["LocalHelpRootUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("tcp://127.0.0.1:15201")]
        public string NewsServiceEndpoint {
            get {
                return ((string)(this["NewsServiceEndpoint"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300")]
        public int QueryTemplateCacheSeconds {
            get {
                return ((int)(this["QueryTemplateCacheSeconds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int SessionsListPageSize {
            get {
                return ((int)(this["SessionsListPageSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int StoryPageSize {
            get {
                return ((int)(this["StoryPageSize"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int UserPermissionCacheSeconds {
            get {
                return ((int)(this["UserPermissionCacheSeconds"]));
            }
        }
    }
}

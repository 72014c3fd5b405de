/*
 * Base class for the Newsfeed plugin's views, with virtual hooks for refreshing, showing,
 * cancelling, passing arguments and help that do nothing unless a subclass overrides them.
 */
using System.Windows.Forms;

namespace Melretro.Newsfeed.Plugins.UI.Views
{
    enum PulseSubViews
    {
        ActivityFeed,
        ActivityFeedActionRequired,
        ActivityFeedDisabled,
        ActivityFeedUnavailable,
        ActivityFeedStartUp,
        Connecting,
        Health,
        HealthClassic,
        HealthMixed,
        Metrics,
        Operations,
        NotificationRules,
        MyAccountGeneral,
        MyAccountBlackouts,
        MyAccountNotifications,
        IntegrationTool,
        IntegrationToolServers,
        IntegrationToolServices,
        IntegrationToolDatabases,
        IntegrationToolMessagingSettings,
    }

    internal class PulseBaseView : UserControl
    {
        /// <summary>
        /// Set here only by ShowView, so overrides should call the base method to keep CurrentView
        /// accurate.
        /// </summary>
        protected PulseSubViews _currentView;

        public PulseBaseView()
        {
        }

        public PulseSubViews CurrentView
        {
            get { return _currentView; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposal calls CancelRefresh, which gives subclasses a place to stop refresh
                // work before their controls are released.
                CancelRefresh();
            }

            base.Dispose(disposing);
        }

        public virtual void RefreshView(bool isBackgroundRefresh) { }
        public virtual void ShowView(PulseSubViews view)
        {
            _currentView = view;
        }

        public virtual void CancelRefresh() { }
        public virtual void SetArgument(object argument) { }
        public virtual void ShowHelp() { }
        
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PulseBaseView
            // 
            this.AutoSize = true;
            this.Name = "PulseBaseView";
            this.ResumeLayout(false);
        }
    }
}

/*
 * Server-context model holding the metric data for the resources view.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public class ResourcesModel :BaseServerModel
    {
        #region Properties

        public MetricModel MetricModel { get; set; }

        #endregion
    }
}

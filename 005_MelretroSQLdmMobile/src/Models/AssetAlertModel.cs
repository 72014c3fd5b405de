/*
 * Server-context model that wraps an AlertsModel together with the alert category being shown.
 */
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
    public class AssetAlertModel : BaseServerModel
    {
        #region Properties

        public AlertsModel AlertsModel { get; set; }

        public AlertCategory Category { get; set; }

        #endregion
    }
}

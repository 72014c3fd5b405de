/*
 * Carries a list of alerts for display together with the selected status view, which may be null,
 * and the application and asset ids.
 */
using System;
using System.Collections.Generic;

namespace Melretro.SQLdm.Mobile.Models
{
    public class AlertsModel : BaseModel
    {
        #region Properties

        public List<Alert> Alerts { get; set; }

        public AlertStatus? CurrentView { get; set; }

        public int ApplicationId { get; set; }

        public int AssetId { get; set; }

        #endregion        
    }
}

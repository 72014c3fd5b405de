/*
 * Adds the application id, asset id and object name shared by every server-level model that
 * derives from it.
 */
using System;

namespace Melretro.SQLdm.Mobile.Models
{
    public class BaseServerModel : BaseModel
    {
        #region Properties

        public int ApplicationId { get; set; }

        public int AssetId { get; set; }

        public string ObjectName { get; set; }
        
        #endregion
    }
}

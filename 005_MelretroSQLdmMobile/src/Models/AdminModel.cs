/*
 * Base view-model types: every model derived from BaseModel carries a back-navigation item,
 * AdminModel adds the administrator's contact name, email and phone, and DisabledModel adds
 * nothing of its own.
 */
using System.ComponentModel.DataAnnotations;

namespace Melretro.SQLdm.Mobile.Models
{
    public abstract class BaseModel
    {
        #region Properties
        
        public NavigationItem BackNavigationItem { get; set; }
        
        #endregion
    }

    public abstract class AdminModel : BaseModel
    {
        #region Properties

        public string AdminName { get; set; }

        public string AdminEmail { get; set; }

        public string AdminPhone { get; set; }

        #endregion
    }

    public class DisabledModel : AdminModel
    {
    }
}

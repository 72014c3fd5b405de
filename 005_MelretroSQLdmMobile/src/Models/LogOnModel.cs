/*
 * Log-on form model: adds a required password, rendered as a password field, and a remember-me
 * flag to the client feature data inherited from ClientFeatureModel.
 */
using System.ComponentModel.DataAnnotations;
using Melretro.Newsfeed.Shared;
using Melretro.Newsfeed.Core.DataModel;
using System.Web;
using Melretro.Newsfeed.Core.Logic;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
    public class LogOnModel : ClientFeatureModel
    {
        #region Propeties

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Password", Prompt = "required")]
        public string Password { get; set; }

        [Display(Name = "Remember me?")]
        public bool RememberMe { get; set; }
        
        #endregion
    }
}

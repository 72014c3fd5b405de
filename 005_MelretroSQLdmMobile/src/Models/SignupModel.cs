/*
 * Sign-up form model that adds an email confirmation, a required username and a required password
 * to the inherited client feature data.
 */
using System.ComponentModel.DataAnnotations;
using Melretro.Newsfeed.Shared;
using Melretro.Newsfeed.Core.DataModel;
using System.Web;
using Melretro.Newsfeed.Core.Logic;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.Newsfeed.Core.Validation;

namespace Melretro.SQLdm.Mobile.Models
{
    public class SignupModel : ClientFeatureModel
    {
        #region Properties

        [DataType(DataType.EmailAddress)]
        [Compare("Name", ErrorMessage = "The email and confirmation email do not match.")]
        [Required]
        [RegularExpression(@"^[a-zA-Z0-9._-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,4}$", ErrorMessage = "Not a valid email address.")]
        [Display(Name = "Confirm email address", Prompt = "required")]
        public string ConfirmEmail { get; set; }

        [Display(Name = "Username", Prompt = "required")]
        [Required]
        public string SQLdmUserId { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Password", Prompt = "required")]
        public string SQLdmPassword { get; set; }

        #endregion
    }
}

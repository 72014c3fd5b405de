using System.ComponentModel.DataAnnotations;

namespace Melretro.Newsfeed.Core.Logic
{
    /// <summary>
    /// The fields a person gives to log on to or sign up for the Newsfeed, with their validation rules.
    /// Name is the e-mail address; ShortName the profile name, unique in the directory.
    /// </summary>
    public class AttributedUser
    {
        [Required]
        [DataType(DataType.EmailAddress)]
        [RegularExpression(@"^[a-zA-Z0-9._-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,4}$", ErrorMessage = "Not a valid email address.")]
        [Display(Name = "Email address", Prompt = "required")]
        public string Name { get; set; }

        [Required]
        [StringLength(50)]
        [Display(Name = "Profile name", Prompt = "required")]
        public string ShortName { get; set; }

        [Display(Name = "First name")]
        public string FirstName { get; set; }

        [Display(Name = "Last name")]
        public string LastName { get; set; }

        [Display(Name = "Title")]
        public string Title { get; set; }

        [Display(Name = "Mobile number")]
        public string MobilePhone { get; set; }

        [Display(Name = "Work number")]
        public string WorkPhone { get; set; }
    }
}

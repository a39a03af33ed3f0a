/*
 * Binds editable profile fields with data-annotation rules. Email is required and format-checked,
 * and PhoneNumber is format-checked but optional. Each remaining text field is limited to 255
 * characters, and its Display name supplies the user-facing label.
 */
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.Identity.UI.Core.Model
{
    public class UserProfileModel
    {
        /// <summary>
        /// Username and IsEmailConfirmed carry no validation attributes.
        /// </summary>
        public string Username { get; set; }
        public bool IsEmailConfirmed { get; set; }

        [Required]
        [EmailAddress]
        public string Email { get; set; }

        [Phone]
        [Display(Name = "Phone number")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Only length is checked; the first-and-last-name rule from SignUpModel does not apply
        /// here.
        /// </summary>
        [MaxLength(255)]
        [Display(Name = "Full Name")]
        public string Name { get; set; }

        [MaxLength(255)]
        [Display(Name = "Website")]
        public string Website { get; set; }

        [MaxLength(255)]
        [Display(Name = "Profile")]
        public string Profile { get; set; }

        [MaxLength(255)]
        [Display(Name = "Street Address")]
        public string StreetAddress { get; set; }

        /// <summary>
        /// Locality is labelled City for users.
        /// </summary>
        [MaxLength(255)]
        [Display(Name = "City")]
        public string Locality { get; set; }

        [MaxLength(255)]
        [Display(Name = "Region")]
        public string Region { get; set; }

        [MaxLength(255)]
        [Display(Name = "Postal Code")]
        public string PostalCode { get; set; }

        [MaxLength(255)]
        [Display(Name = "Country")]
        public string Country { get; set; }
    }
}

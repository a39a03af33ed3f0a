/*
 * Profile form model whose attributes drive data-annotation validation and display labels. The
 * free-text profile and address fields are optional but capped at 255 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.Identity.DataAccess.Model;

public class UserProfileModel
{
    [MaxLength(255)]
    [Display(Name = "Full Name")]
    public string? Name { get; set; }

    [MaxLength(255)]
    [Display(Name = "Website")]
    public string? Website { get; set; }

    [MaxLength(255)]
    [Display(Name = "Profile")]
    public string? Profile { get; set; }

    [MaxLength(255)]
    [Display(Name = "Street Address")]
    public string? StreetAddress { get; set; }

    /// <summary>
    /// Bound as Locality but labelled City in forms.
    /// </summary>
    [MaxLength(255)]
    [Display(Name = "City")]
    public string? Locality { get; set; }

    [MaxLength(255)]
    [Display(Name = "Region")]
    public string? Region { get; set; }

    [MaxLength(255)]
    [Display(Name = "Postal Code")]
    public string? PostalCode { get; set; }

    [MaxLength(255)]
    [Display(Name = "Country")]
    public string? Country { get; set; }

    /// <summary>
    /// Has no validation attributes; the null! initializer only silences nullable warnings, so the
    /// value stays null until assigned.
    /// </summary>
    public string Username { get; set; } = null!;
    public bool IsEmailConfirmed { get; set; }

    /// <summary>
    /// The only required field, and it must also pass the email format check.
    /// </summary>
    [Required] [EmailAddress] public string? Email { get; set; }

    [Phone]
    [Display(Name = "Phone number")]
    public string? PhoneNumber { get; set; }
}

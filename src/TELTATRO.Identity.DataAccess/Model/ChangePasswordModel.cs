/*
 * Carries a password change request and checks the new password. ConfirmPassword must equal
 * NewPassword through the Compare attribute during model validation. The methods run the
 * BasicPasswordValidator rules and a zxcvbn strength score on NewPassword, and the rule checks
 * treat null as an empty string.
 */
using TELTATRO.Identity.DataAccess.Validators;

using System.ComponentModel.DataAnnotations;

namespace TELTATRO.Identity.DataAccess.Model;

public class ChangePasswordModel
{
    [Required]
    [DataType(DataType.Password)]
    [Compare(nameof(NewPassword))]
    public string? ConfirmPassword { get; set; }

    public string? NewPassword { get; set; }

    public bool IsValidPassword()
    {
        var validator = new BasicPasswordValidator();
        return validator.IsValid(NewPassword ?? string.Empty).isValid;
    }

    public string[] GetPasswordValidationErrors()
    {
        var validator = new BasicPasswordValidator();
        return validator.IsValid(NewPassword ?? string.Empty).errors;
    }

    public (int Score, string Level) EvaluatePasswordStrength()
    {
        return new PasswordStrengthEvaluator().Evaluate(NewPassword);
    }
}

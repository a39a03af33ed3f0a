/*
 * Holds a new password and its confirmation. The confirmation is required and must equal
 * NewPassword. Rule checks go to BasicPasswordValidator, and strength scoring goes to
 * PasswordStrengthEvaluator.
 */
using System.ComponentModel.DataAnnotations;

using TELTATRO.Identity.UI.Core.Validators;

namespace TELTATRO.Identity.UI.Core.Model;

public class ChangePasswordModel
{
    public string NewPassword { get; set; }

    [Required]
    [DataType(DataType.Password)]
    [Compare("NewPassword")]
    public string ConfirmPassword { get; set; }

    /// <summary>
    /// Each call builds a fresh validator and runs the full check again, so calling both methods
    /// evaluates the same password twice.
    /// </summary>
    public bool IsValidPassword() => new BasicPasswordValidator().IsValid(NewPassword).isValid;
    public string[] GetPasswordValidationErrors() => new BasicPasswordValidator().IsValid(NewPassword).userMessages;

    public (int StrengthScore, string StrengthLabel) EvaluatePasswordStrength() =>
        new PasswordStrengthEvaluator().Evaluate(NewPassword);
}

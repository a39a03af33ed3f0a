/*
 * Collects sign-up form input and validates it. Assigning Name splits it with HumanName into
 * FirstName and LastName, whose setters are private. Each check builds a fresh validator. The
 * email and phone checks apply only to whichever field UsernameType picks as the username, and it
 * defaults to Email.
 */
using TELTATRO.Identity.DataAccess.Validators;

using NameParser;

namespace TELTATRO.Identity.DataAccess.Model;

public class SignUpModel
{
    private string _name;

    public string? Id { get; set; }

    public string? Phone { get; set; }

    public string Email { get; set; }

    public string Password { get; set; }

    public UsernameType UsernameType { get; set; } = UsernameType.Email;

    public string TenantCode { get; set; }

    public string? FirstName { get; private set; }

    public string? LastName { get; private set; }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;

            var split = new HumanName(value);
            FirstName = split.First;
            LastName = split.Last;
        }
    }
    
    public string GoogleCaptchaToken { get; set; }

    public SignUpModel(string tenantCode)
    {
        TenantCode = tenantCode;
    }
    /// <summary>
    /// Needs more than three characters and at least two characters on each side of the first
    /// space. "Jo Smith" passes, "J Smith" fails, and a double space leaves an empty second part,
    /// which fails.
    /// </summary>
    public bool IsValidFullName()
    {
        return !string.IsNullOrWhiteSpace(Name) && Name.Length > 3 && Name.Contains(' ') &&
               Name.Split(" ")[0].Trim().Length > 1 && Name.Split(" ")[1].Trim().Length > 1;
    }

    /// <summary>
    /// Passes whenever the username is not the phone; otherwise Phone must be non-blank with at
    /// least seven characters.
    /// </summary>
    public bool IsValidPhone()
    {
        return UsernameType != UsernameType.Phone ||
               !string.IsNullOrWhiteSpace(Phone) &&
               Phone.Length > 6;
    }

    /// <summary>
    /// An email that is not the username is accepted without a check.
    /// </summary>
    public bool IsValidEmail()
    {
        var validator = new BasicEmailValidator();
        return UsernameType != UsernameType.Email || validator.IsValid(Email).isValid;
    }

    public bool IsValidPassword()
    {
        var validator = new BasicPasswordValidator();
        return validator.IsValid(Password).isValid;
    }

    public string[] GetPasswordValidationErrors()
    {
        var validator = new BasicPasswordValidator();
        return validator.IsValid(Password).errors;
    }

    public (int Score, string Level) EvaluatePasswordStrength()
    {
        return new PasswordStrengthEvaluator().Evaluate(Password);
    }
}

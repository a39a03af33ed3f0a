/*
 * Checks an email address with the validation library's NoConnectOptions preset and returns the
 * verdict together with the library's user-facing message.
 */
using KellermanSoftware.NetEmailValidation;

namespace TELTATRO.Identity.DataAccess.Validators;

public class BasicEmailValidator : IEmailValidator
{
    private readonly EmailValidation _emailValidation;
    private readonly List<ValidationOptions> _validationOptions;

    public BasicEmailValidator()
    {
        _emailValidation = new EmailValidation("YOUR_LICENSE_USER", "YOUR_LICENSE_KEY");

        // Taken once per instance and reused by every IsValid call.
        _validationOptions = _emailValidation.NoConnectOptions;
    }

    public (bool isValid, string validationMessage) IsValid(string email)
    {
        var result = _emailValidation.ValidEmail(email, _validationOptions);

        return (result.IsValid, result.UserMessage);
    }
}

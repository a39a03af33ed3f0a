/*
 * Checks email addresses with the NetEmailValidation library using its NoConnectOptions preset,
 * and returns the library's validity flag together with its user message.
 */
using KellermanSoftware.NetEmailValidation;

namespace TELTATRO.Identity.UI.Core.Validators;

public class BasicEmailValidator : IEmailValidator
{
    private readonly EmailValidation _emailValidation;
    private readonly List<ValidationOptions> _validationOptions;

    public BasicEmailValidator()
    {
        // The licensed library instance and its option list are created once per validator and
        // reused by every IsValid call.
        _emailValidation = new EmailValidation(
            "LICENSE_USER_PLACEHOLDER",
            "LICENSE_KEY_PLACEHOLDER");

        _validationOptions = _emailValidation.NoConnectOptions;
    }

    public (bool isValid, string userMessage) IsValid(string email)
    {
        Result res = _emailValidation.ValidEmail(email, _validationOptions);

        return (res.IsValid, res.UserMessage);
    }
}

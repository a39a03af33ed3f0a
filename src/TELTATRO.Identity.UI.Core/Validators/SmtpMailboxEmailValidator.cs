/*
 * Validates an email address with the NetEmailValidation library using a stricter option list than
 * BasicEmailValidator. That list adds MX records, SMTP checks with catch-all detection and mailbox
 * testing, and blocks on forwarding sites and IP ranges.
 */
using KellermanSoftware.NetEmailValidation;

namespace TELTATRO.Identity.UI.Core.Validators;

public class SmtpMailboxEmailValidator : ISmtpMailboxEmailValidator
{
    private readonly EmailValidation _emailValidation;
    private readonly List<ValidationOptions> _validationOptions;

    public SmtpMailboxEmailValidator()
    {
        // The sender address and mail server are set once on the library instance and apply to
        // every check this validator runs.
        _emailValidation = new EmailValidation(
            "LICENSE_USER_PLACEHOLDER",
            "LICENSE_KEY_PLACEHOLDER")
        {
            FromEmail = "sender@company.example",
            FromMailServer = "mail.company.example"
        };

        // The list is built once and passed on every call, so every listed option applies to each
        // address checked.
        _validationOptions = new List<ValidationOptions>
        {
            ValidationOptions.RequireNonGeneric,
            ValidationOptions.UseMXRecords,
            ValidationOptions.BlockForwardingSites,
            ValidationOptions.BlockIPRanges,
            ValidationOptions.SMTP,
            ValidationOptions.SMTP_CheckForCatchAll,
            ValidationOptions.SMTP_TestMailbox,
            ValidationOptions.VerifyMailboxIfCatchAll
        };
    }

    public (bool isValid, string userMessage) IsValid(string email)
    {
        // Only the validity flag and user message are returned; other details of the library's
        // Result are dropped.
        Result res = _emailValidation.ValidEmail(email, _validationOptions);

        return (res.IsValid, res.UserMessage);
    }
}

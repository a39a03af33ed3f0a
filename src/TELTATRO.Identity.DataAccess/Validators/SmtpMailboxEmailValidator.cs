/*
 * Runs a fuller email check than BasicEmailValidator. It adds disposable, blacklist and bad-domain
 * checks, DNS queries and SMTP server validation. Each call therefore depends on DNS and mail
 * servers being reachable.
 */
using KellermanSoftware.NetEmailValidation;

namespace TELTATRO.Identity.DataAccess.Validators;

public class SmtpMailboxEmailValidator : ISmtpMailboxEmailValidator
{
    private readonly EmailValidation _emailValidation;
    private readonly List<ValidationOptions> _validationOptions;

    public SmtpMailboxEmailValidator()
    {
        _emailValidation = new EmailValidation("YOUR_LICENSE_USER", "YOUR_LICENSE_KEY");
        // Sender identity the library presents to remote mail servers during the SMTP check.
        _emailValidation.FromEmail = "noreply@mailer.example";
        _emailValidation.FromMailServer = "mx.mailer.example";

        // Built once per instance and shared by every IsValid call.
        _validationOptions = new List<ValidationOptions>
        {
            ValidationOptions.SyntaxCheck ,
            ValidationOptions.MultipleEmailAddressesCheck ,
            ValidationOptions.DisposableDomainCheck ,
            ValidationOptions.BadDomainCheck ,
            ValidationOptions.NoDataCheck ,
            ValidationOptions.DnsQuery ,
            ValidationOptions.BlackListedCheck ,
            ValidationOptions.SmtpServerValidation
        };
    }

    public (bool isValid, string validationMessage) IsValid(string email)
    {
        var result = _emailValidation.ValidEmail(email, _validationOptions);
        return (result.IsValid, result.UserMessage);
    }
}

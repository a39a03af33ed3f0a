// Stand-in for KellermanSoftware.NetEmailValidation (not served by any registry): its licence check refuses every key, so no address is ever validated.
namespace KellermanSoftware.NetEmailValidation;

public enum ValidationOptions
{
    SyntaxCheck, MultipleEmailAddressesCheck, DisposableDomainCheck, BadDomainCheck, NoDataCheck,
    DnsQuery, BlackListedCheck, SmtpServerValidation, RequireNonGeneric, UseMXRecords,
    BlockForwardingSites, BlockIPRanges, SMTP, SMTP_CheckForCatchAll, SMTP_TestMailbox, VerifyMailboxIfCatchAll
}

public class Result
{
    public bool IsValid { get; set; }
    public string UserMessage { get; set; }
}

public class EmailValidation
{
    // No licence is valid (see ValidEmail), so the one given is not kept.
    public EmailValidation(string licenseUser, string licenseKey) { }

    public string FromEmail { get; set; }
    public string FromMailServer { get; set; }

    // The checks that need no DNS or mail server.
    public List<ValidationOptions> NoConnectOptions { get; } = new()
    {
        ValidationOptions.SyntaxCheck, ValidationOptions.MultipleEmailAddressesCheck,
        ValidationOptions.DisposableDomainCheck, ValidationOptions.BadDomainCheck,
        ValidationOptions.NoDataCheck, ValidationOptions.BlackListedCheck
    };

    // The licence is checked before any address is looked at. No licence server answers here and
    // no key is valid, so every call is refused.
    public Result ValidEmail(string email, List<ValidationOptions> options) =>
        new() { IsValid = false, UserMessage = "The e-mail validation licence is not valid." };
}

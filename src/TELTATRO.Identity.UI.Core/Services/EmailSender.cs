/*
 * Implements IEmailSender by writing the recipient, subject and HTML body to the information log
 * and returning a completed task; no message is delivered.
 */
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.Extensions.Logging;

namespace TELTATRO.Identity.UI.Core.Services;

public class EmailSender : IEmailSender
{
    private readonly ILogger<EmailSender> _logger;

    public EmailSender(ILogger<EmailSender> logger)
    {
        _logger = logger;
    }

    public Task SendEmailAsync(string email, string subject, string htmlMessage)
    {
        _logger.LogInformation($"Email: {email}, subject: {subject}, message: {htmlMessage}");
        return Task.FromResult(0);
    }
}

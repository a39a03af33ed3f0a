/*
 * Declares an email check with the same result shape as IEmailValidator, as its own separate
 * contract.
 */
namespace TELTATRO.Identity.UI.Core.Validators;

public interface ISmtpMailboxEmailValidator
{
    (bool isValid, string userMessage) IsValid(string email);
}

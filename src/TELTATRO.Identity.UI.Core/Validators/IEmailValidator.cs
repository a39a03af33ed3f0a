/*
 * Declares an email check returning a validity flag and one user-facing message.
 */
namespace TELTATRO.Identity.UI.Core.Validators;

public interface IEmailValidator
{
    (bool isValid, string userMessage) IsValid(string email);
}

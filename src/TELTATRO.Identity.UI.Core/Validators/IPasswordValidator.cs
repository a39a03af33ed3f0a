/*
 * Declares a password check returning a validity flag and an array of user messages.
 */
namespace TELTATRO.Identity.UI.Core.Validators;

public interface IPasswordValidator
{
    (bool isValid, string[] userMessages) IsValid(string password);
}

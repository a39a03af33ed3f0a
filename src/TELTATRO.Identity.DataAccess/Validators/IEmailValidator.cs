namespace TELTATRO.Identity.DataAccess.Validators;

/// <summary>
/// Weryfikuje poprawność adresu email.
/// </summary>
public interface IEmailValidator
{
    /// <summary>
    /// Weryfikuje poprawność adresu email.
    /// </summary>
    /// <param name="email">Adres email</param>
    /// <returns>True jeśli podany adres email jest poprawny, w przeciwnym razie false.</returns>
    (bool isValid, string validationMessage) IsValid(string email);
}

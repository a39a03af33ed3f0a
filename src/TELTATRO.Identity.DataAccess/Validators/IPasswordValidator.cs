namespace TELTATRO.Identity.DataAccess.Validators;

/// <summary>
/// Weryfikuje czy hasło spełnia wymagania w zakresie długości hasła i dodatkowych wymagań.
/// </summary>
public interface IPasswordValidator
{
    /// <summary>
    /// Weryfikuje poprawność hasła pod kątem zgodności z polityką haseł.
    /// </summary>
    /// <param name="password">Hasło.</param>
    /// <returns>Flaga informująca o wyniku walidacji (true - poprawne, false - niepoprawe) wraz z komunikatem o niezweryfikowanych warunkach.</returns>
    (bool isValid, string[] errors) IsValid(string password);
}

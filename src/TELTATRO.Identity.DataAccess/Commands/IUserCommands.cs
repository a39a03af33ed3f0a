using TELTATRO.Identity.DataAccess.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TELTATRO.Identity.DataAccess.Commands;

/// <summary>
/// Write operations on user accounts; most report failure through a result flag and message rather
/// than by throwing, except AddNewUser, which throws for every error code other than
/// InvalidPassword.
/// </summary>
public interface IUserCommands
{
    /// <summary>
    /// Nadaje użytkownikowi podaną dla niego rolę.
    /// </summary>
    Task<(bool result, string errorMsg)> AddUserRole(string userID, string roleID);
    
    /// <summary>
    /// Odbiera użytkownikowi podaną dla niego rolę.
    /// </summary>
    Task<(bool result, string errorMsg)> RemoveUserRole(string userID, string roleID);

    /// <summary>
    /// Dodaje użytkownikowi dane wskazujące organizację, dla której jest uprawniony.
    /// </summary>
    Task<(bool result, string errorMsg)> AddUserTenantClaim(string userID, string tenantCode);

    /// <summary>
    /// Zmienia użytkownikowi hasło.
    /// </summary>
    Task<ICollection<string>> ChangePassword(string userID, string newPassword);
    
    /// <summary>
    /// Usuwa właściciela w kontekście danego tenanta.
    /// </summary>
    Task<bool> RemoveUserFromTenant(string userID, string tenantCode);

    /// <summary>
    /// Dodaje nowego użytkownika.
    /// </summary>
    /// <returns>
    /// user, user == null gdy operacja nie powiedzie się. Funkcja obsługuje tylko kod błędu InvalidPassword, pozostałe wyjątki wyrzuca.
    /// InvalidPassword: w tym przypadku wyjątek jest połykany, a powód powinien znaleźć się w logach.
    /// </returns>
    public Task<(bool result, UserRecord user)> AddNewUser(UserRecord user);

    /// <summary>
    /// Tworzy użytkownika oczekującego na zatwierdzenie konta. Utworzenie konta poprzedzone jest sprawdzeniami poprawności
    /// przekazanych danych: sprawdza, czy email i user name nie są zajęte, weryfikuje poprawność hasła oraz sprawdza czy
    /// w przekazanych danych nie ma jakichś śmieci wskazujących na to, że wykorzystywana jest nienaturalna forma korzystania z API.
    /// </summary>
    /// <param name="command">dane użytkownika</param>
    /// <returns>
    /// result: wskazuje czy operacja się udała (true) czy nie (false). Szczegóły problemu można odczytać z errorMsg.
    /// errorMsg: zawiera komunikat dla użytkownika informujący o przyczynie niepowodzenia dodania użytkownika do systemu. 
    /// Gdy w errorMsg jest "Hacking." znaczy to, że ktoś manipuluje wartościami pól wejściowych, których "normalna"
    /// aplikacja użytkownikowi nie pokazuje.
    /// </returns>
    Task<(bool result, string errorMsg)> SignUpAsync(SignUpCommand command);

    /// <summary>
    /// Aktualizuje profil użytkownika.
    /// </summary>
    /// <returns>
    /// Zwraca zapisane na koncie użytkownika claim'y.
    /// </returns>
    Task<Claim[]> UpdateUserProfileAsync(string userID, UserProfileModel profile);

    /// <summary>
    /// These two return no status, so a caller cannot tell from the result whether the value was
    /// stored.
    /// </summary>
    Task SetEmailAsync(string userID, string email);
    Task SetPhoneNumberAsync(string userID, string phoneNumber);

    /// <summary>
    /// Odblokowuje użytkownika, co wymaga zresetowania statusu i daty zablokowania.
    /// </summary>
    Task UnlockUser(string userID);

    /// <summary>
    /// Unlike the other commands here, this takes a whole UserRecord rather than an ID and returns
    /// nothing.
    /// </summary>
    Task UpdateUser(UserRecord userRecord);
}

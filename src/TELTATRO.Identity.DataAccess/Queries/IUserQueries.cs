using TELTATRO.Identity.DataAccess.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TELTATRO.Identity.DataAccess.Queries;

/// <summary>
/// Read-only user lookups. The batch methods return dictionaries keyed by user ID, so an ID passed
/// more than once yields one entry. GetUserTenantClaim separates "user not found" (false) from
/// "found but no tenant claim" (true with null), so callers must check the flag before treating a
/// null tenant code as missing membership. GetUser returns null rather than throwing when the user
/// is absent.
/// </summary>
public interface IUserQueries
{
    /// <summary>
    /// Zwraca użytkowników systemu (id z AspNetUsers) opcjonalnie przefiltrowaną o użytkowników, których nazwa i email zawierają co najmniej jeden ciąg znaków ze zbioru searchStrings.
    /// </summary>
    /// <param name="searchString">czym przefiltrować userów, undefined lub null lub empty to nie filtruj</param>
    Task<UserRecord[]> GetUsers(string searchString = "");

    /// <summary>
    /// Zwraca listę użytkowników wskazaną w przekazanym queryParamerem tenancie.
    /// </summary>
    Task<IDictionary<string, object>[]> GetUserListForTenant(string tenantCode);

    /// <summary>
    /// Zwraca listę claim'ów przypisanych użytkownikowi.
    /// </summary>
    Task<Claim[]> GetUserClaims(string userID);

    /// <summary>
    /// Zwraca listę ról przypisanych użytkownikowi.
    /// </summary>
    Task<Role[]> GetUserRoles(string userID);

    /// <summary>
    /// Zwraca informacje o użytkowniku. Gdy go nie znajdzie zwraca null.
    /// </summary>
    Task <UserIdentity> GetUser(string userID);

    /// <summary>
    /// Zwraca tenant przypisany użytkownikowi.
    /// </summary>
    /// <returns>
    /// Użytkownika znaleziono: false, ten user nie jest powiązany z żadnym tenantem.
    /// Użytkownika znaleziono: true, tenanta znaleziono: string, bieżącym tenantem jest znaleziony tenant.
    /// Użytkownika znaleziono: true, tenanta znaleziono: null, w bazie nie ma claim informującego o przypisaniu usera do tenanta.
    /// </returns>
    Task<(bool foundUser, string tenantCode)> GetUserTenantClaim(string userID);

    /// <summary>
    /// Sprawdza czy użytkownik o koncie zablokowanym.
    /// </summary>
    Task<bool> TestIfUserIsLocked(string userID);

    /// <summary>
    /// Zwraca role przypisane do userów.
    /// </summary>
    Task<IDictionary<string, Role[]>> GetRolesByUsers(string[] userIDs);

    /// <summary>
    /// Zwraca status blokady dla przekazanej tablicy identyfikatorów użytkowników.
    /// </summary>
    Task<IDictionary<string, bool>> GetIsLockedStateByUsers(string[] userIDs);
}

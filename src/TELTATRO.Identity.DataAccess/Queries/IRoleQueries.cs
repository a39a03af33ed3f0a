using TELTATRO.Identity.DataAccess.Model;
using System.Threading.Tasks;

namespace TELTATRO.Identity.DataAccess.Queries;

/// <summary>
/// Read-only role lookups; GetUserRolesCSV returns one string, whereas IUserQueries.GetUserRoles
/// returns Role objects for the same user.
/// </summary>
public interface IRoleQueries
{
    /// <summary>
    /// Zwraca role przypisane do użytkownika (jego ID).
    /// </summary>
    Task<string> GetUserRolesCSV(string id);

    /// <summary>
    /// Zwraca role dostępne w systemie.
    /// </summary>
    Task<Role[]> GetRoles();

    /// <summary>
    /// Zwraca użytkowników mających zadaną rolę.
    /// </summary>
    Task<UserIdentity[]> GetRoleUsers(string roleID, string userNameAndEmailSearchText = null);
}

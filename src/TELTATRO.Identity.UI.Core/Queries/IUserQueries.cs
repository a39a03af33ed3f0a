/*
 * Declares the asynchronous user queries an implementation must supply. These are single-user
 * lookups by ID, a search whose string defaults to empty, and a per-tenant listing of loosely
 * typed rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TELTATRO.Identity.UI.Core.Model;

namespace TELTATRO.Identity.UI.Core.Queries;

public interface IUserQueries
{
    Task<BasicUserInfo[]> GetUsers(string searchString = "");

    Task<IDictionary<string, object>[]> GetUserListForTenant(string tenantCode);

    Task<Claim[]> GetUserClaims(string userID);

    Task<Role[]> GetUserRoles(string userID);

    Task<UserIdentity> GetUser(string userID);

    Task<(bool success, string tenantCode)> GetUserTenantClaim(string userID); 

    Task<bool> TestIfUserIsLocked(string userID);

    /// <summary>
    /// The batch forms take an array of user IDs and return one dictionary for the whole batch.
    /// </summary>
    Task<IDictionary<string, Role[]>> GetRolesByUsers(string[] userIDs);

    Task<IDictionary<string, bool>> GetIsLockedStateByUsers(string[] userIDs);
}

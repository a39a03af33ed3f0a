/*
 * Answers role queries from two static in-memory lists shared by all instances, so no database or
 * Identity server is touched. The role list feeds both the comma-separated role names and the role
 * array, while the one-user list is filtered by an optional search text.
 */
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.DataAccess.Queries;

namespace TELTATRO.Identity.DataAccess.ForDemo.Queries
{
    /// <summary>
    /// InMemory implementation of IRoleQueries that provides dummy data without requiring a Database connection or Identity server (for demo purposes)
    /// </summary>
    public class DemoRoleQueries : IRoleQueries
    {
        private static List<Role> _demoRoles = new() { 
            new Role() { Id = "1", Name = "Admin" }, 
            new Role() { Id = "2", Name = "Manager" } 
        };

        private static List<UserIdentity> _demoUsers = new() {
            new UserIdentity() { 
                Id = "00000000-0000-0000-0000-000000000001", 
                UserName = "Demo User", 
                Email = "demo@example.com", 
                EmailConfirmed = true, 
                PhoneNumber = "123456789", 
                FirstName = "Demo", 
                LastName = "User" 
            }
        };

        /// <summary>
        /// The id is ignored, so every caller gets all demo role names, for example "Admin,
        /// Manager".
        /// </summary>
        public Task<string> GetUserRolesCSV(string id)
        {
            var rolesCSV = String.Join(", ", _demoRoles.Select(r => r.Name));
            return Task.FromResult(rolesCSV);
        }

        public Task<Role[]> GetRoles()
        {
            return Task.FromResult(_demoRoles.ToArray());
        }

        /// <summary>
        /// roleID is ignored; a null or empty search text returns every demo user, otherwise a
        /// case-insensitive substring match on user name or email decides.
        /// </summary>
        public Task<UserIdentity[]> GetRoleUsers(string roleID, string? userNameAndEmailSearchText = null)
        {
            var roleUsers = _demoUsers
                .Where(u => String.IsNullOrEmpty(userNameAndEmailSearchText) || 
                           u.UserName.Contains(userNameAndEmailSearchText, StringComparison.OrdinalIgnoreCase) || 
                           u.Email.Contains(userNameAndEmailSearchText, StringComparison.OrdinalIgnoreCase))
                .ToArray();
            
            return Task.FromResult(roleUsers);
        }
    }
}

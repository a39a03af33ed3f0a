using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Model;

namespace TELTATRO.Identity.DataAccess.ForDemo.Commands
{
    /// <summary>
    /// InMemory implementation of IUserCommands that provides dummy data without requiring a Database connection or Identity server (for demo purposes)
    /// </summary>
    public class DemoUserCommands : IUserCommands
    {
        /// <summary>
        /// Success is always (true, string.Empty), whatever the ids, even unknown or null ones.
        /// </summary>
        public Task<(bool, string)> AddUserRole(string userID, string roleID)
        {
            // Simulate successful role assignment for demo purposes
            return Task.FromResult((true, string.Empty));
        }

        public Task<(bool, string)> RemoveUserRole(string userID, string roleID)
        {
            // Simulate successful role removal for demo purposes
            return Task.FromResult((true, string.Empty));
        }

        public Task<(bool, string)> AddUserTenantClaim(string userID, string tenantCode)
        {
            // Simulate successful tenant claim addition for demo purposes
            return Task.FromResult((true, string.Empty));
        }

        /// <summary>
        /// The password is neither checked nor kept. An empty list stands for no validation errors.
        /// </summary>
        public Task<ICollection<string>> ChangePassword(string userID, string newPassword)
        {
            // Simulate successful password change for demo purposes (no errors returned)
            return Task.FromResult<ICollection<string>>(new List<string>());
        }

        public Task<bool> RemoveUserFromTenant(string userID, string tenantCode)
        {
            // Simulate successful tenant removal for demo purposes
            return Task.FromResult(true);
        }

        /// <summary>
        /// The same instance comes back untouched, so no Id or other field is filled in.
        /// </summary>
        public Task<(bool, UserRecord)> AddNewUser(UserRecord user)
        {
            // Simulate successful user creation for demo purposes
            return Task.FromResult((true, user));
        }

        public Task<(bool, string)> SignUpAsync(SignUpCommand command)
        {
            // Simulate successful user signup for demo purposes
            return Task.FromResult((true, string.Empty));
        }

        public Task<Claim[]> UpdateUserProfileAsync(string userID, UserProfileModel profile)
        {
            // Simulate successful profile update for demo purposes (no claims changed)
            return Task.FromResult(Array.Empty<Claim>());
        }

        public Task SetEmailAsync(string userID, string email)
        {
            // Demo implementation - no actual email updates
            return Task.CompletedTask;
        }

        public Task SetPhoneNumberAsync(string userID, string phoneNumber)
        {
            // Demo implementation - no actual phone updates
            return Task.CompletedTask;
        }

        public Task UnlockUser(string userID)
        {
            // Demo implementation - no actual unlock operations
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing is checked, so a null record also completes without error.
        /// </summary>
        public Task UpdateUser(UserRecord userRecord)
        {
            // Demo implementation - no actual user updates
            return Task.CompletedTask;
        }
    }
}

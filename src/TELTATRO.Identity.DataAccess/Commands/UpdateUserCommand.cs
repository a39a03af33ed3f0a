/*
 * Keeps an Identity UserManager for UserIdentity accounts and a localizer for UserProfileModel
 * texts, both supplied through the constructor and held in read-only fields.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Localization;
using TELTATRO.Identity.DataAccess.Model;

namespace TELTATRO.Identity.DataAccess.Commands
{
    /// <summary>
    /// updates a specified user by an authorized user
    /// </summary>
    public class UpdateUserCommand
    {
        private readonly UserManager<UserIdentity> _userManager;
        private readonly IStringLocalizer<UserProfileModel> _userProfileLocalizer;

        /// <summary>
        /// Neither argument is checked for null; each is stored exactly as given.
        /// </summary>
        public UpdateUserCommand(UserManager<UserIdentity> userManager, IStringLocalizer<UserProfileModel> userProfileLocalizer)
        {
            _userManager = userManager;
            _userProfileLocalizer = userProfileLocalizer;
        }
    }
}

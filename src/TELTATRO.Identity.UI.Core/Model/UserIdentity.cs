/*
 * Extends ASP.NET Core IdentityUser with first name, last name and a free-text status.
 */
using Microsoft.AspNetCore.Identity;

namespace TELTATRO.Identity.UI.Core.Model
{
    public class UserIdentity : IdentityUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Status { get; set; }

    }
}

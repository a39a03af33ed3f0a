/*
 * Extends the ASP.NET Core Identity user with first name, last name and a status string.
 */
using Microsoft.AspNetCore.Identity;

namespace TELTATRO.Identity.DataAccess.Model;

public class UserIdentity : IdentityUser
{
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string Status { get; set; }
}

/*
 * Fixed snapshot of a sign-up request, built from a SignUpModel and a role list. The constructor
 * sets every value, and both confirmation flags start false.
 */
namespace TELTATRO.Identity.DataAccess.Model;

public class SignUpCommand
{
    public string FirstName { get; }

    public string LastName { get; }

    public string Email { get; }

    public bool EmailConfirmed { get; }

    public string Username { get; }

    public string PhoneNumber { get; }

    public bool PhoneNumberConfirmed { get; }

    public string Password { get; }

    public string ConfirmPassword { get; }

    public string[] Roles { get; }

    public string TenantCode { get; }

    public SignUpCommand(SignUpModel user, string[] roles)
    {
        FirstName = user.FirstName;
        LastName = user.LastName;
        Email = user.Email;
        EmailConfirmed = false;
        PhoneNumber = user.Phone;
        PhoneNumberConfirmed = false;
        // Email becomes the username only for UsernameType.Email; any other value takes Phone,
        // which may be null.
        Username = user.UsernameType == UsernameType.Email ? user.Email : user.Phone;
        Password = user.Password;
        // Copied from Password, so the two always match.
        ConfirmPassword = user.Password;
        Roles = roles;
        TenantCode = user.TenantCode;
    }
}

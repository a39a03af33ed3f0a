/*
 * Maps a SignUpModel and a role list into an immutable sign-up request whose get-only properties
 * are all set in the constructor. Both confirmation flags start false. ConfirmPassword repeats
 * Password, so the two always match. Username is the email when UsernameType is Email and the
 * phone otherwise; for example, UsernameType.Phone with Phone 1234567 gives Username 1234567.
 */
namespace TELTATRO.Identity.UI.Core.Model
{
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
            PhoneNumberConfirmed = false; //User must confirm
            Username = user.UsernameType == UsernameType.Email ? user.Email : user.Phone;
            Password = user.Password;
            ConfirmPassword = user.Password;
            Roles = roles;
            TenantCode = user.TenantCode;
        }
    }
}

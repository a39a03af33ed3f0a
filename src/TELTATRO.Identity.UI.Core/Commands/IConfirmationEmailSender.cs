using TELTATRO.Identity.DataAccess.Model;

namespace TELTATRO.Identity.UI.Core.Commands
{
    /// <summary>
    /// Sends the account confirmation e-mail to a user who has just signed up.
    /// </summary>
    public interface IConfirmationEmailSender
    {
        Task Send(SignUpModel newUser, string userID, string fromName, string fromAddress);
    }
}

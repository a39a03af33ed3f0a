/*
 * Holds three captcha strings and the object that sends confirmation e-mails, all exposed as
 * getters only, so the values are fixed by whatever implements it.
 */
using TELTATRO.Identity.UI.Core.Commands;

namespace TELTATRO.Identity.UI.Core.Configuration
{
    /// <summary>
    /// Settings the host passes to AddB3IdentityUIComponents.
    /// </summary>
    public interface IIdentityUIConfiguration
    {
        string GoogleCaptchaSecretKey { get; }
        string GoogleCaptchaSiteKey { get; }
        string GoogleCaptchaVerifyUrl { get; }
        IConfirmationEmailSender ConfirmationEmailSender { get; }
    }
}

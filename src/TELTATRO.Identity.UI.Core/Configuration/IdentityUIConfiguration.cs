using TELTATRO.Identity.UI.Core.Commands;

namespace TELTATRO.Identity.UI.Core.Configuration
{
    /// <summary>
    /// Captcha keys and verify address, an optional confirmation email sender override, and a debug switch.
    /// </summary>
    public class IdentityUIConfiguration : IIdentityUIConfiguration
    {
        public string GoogleCaptchaSecretKey { get; set; }
        public string GoogleCaptchaSiteKey { get; set; }
        public string GoogleCaptchaVerifyUrl { get; set; } = "https://www.google.com/recaptcha/api/siteverify";
        /// <summary>
        /// Leave null to use the default saga-based sender.
        /// </summary>
        public IConfirmationEmailSender ConfirmationEmailSender { get; set; }
        public bool DebugMode { get; set; }
    }
}

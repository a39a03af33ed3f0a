/*
 * Holds SMTP host, credentials, port and SSL flag; port defaults to 587 and SSL to on.
 */
namespace TELTATRO.Identity.UI.Core.Configuration
{
    public class SmtpConfiguration
    {
        public string Host { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int Port { get; set; } = 587;
        public bool UseSSL { get; set; } = true;
    }
}

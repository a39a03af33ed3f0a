/*
 * Holds a sender display name and sender address as settable strings.
 */
namespace TELTATRO.Identity.UI.Core.Configuration
{
    public class EmailConfiguration
    {
        public string FromName { get; set; }
        public string FromEmail { get; set; }
    }
}

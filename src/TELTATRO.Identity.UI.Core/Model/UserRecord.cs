/*
 * A flat, sealed user summary with identity fields, contact details, names and a lock flag; it
 * holds data only.
 */
namespace TELTATRO.Identity.UI.Core.Model
{
    public sealed class UserRecord
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public bool IsLocked { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}

/*
 * Plain data holder for a user's id, name, email and phone number with their confirmation flags,
 * plus an IsSelected flag.
 */
namespace TELTATRO.Identity.UI.Core.Model;

public class BasicUserInfo
{
    public string ID { get; set; }
    public string UserName { get; set; }
    public string Email { get; set; }
    public bool EmailConfirmed { get; set; }
    public string PhoneNumber { get; set; }
    public bool PhoneNumberConfirmed { get; set; }
    public bool IsSelected { get; set; }
}

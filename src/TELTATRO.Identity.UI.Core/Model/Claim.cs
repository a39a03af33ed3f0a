/*
 * One claim record: its id, owning user id, type and value.
 */
namespace TELTATRO.Identity.UI.Core.Model;

public class Claim
{
    public int ClaimId { get; set; }
    public string? UserId { get; set; }
    public string? ClaimType { get; set; }
    public string? ClaimValue { get; set; }
}

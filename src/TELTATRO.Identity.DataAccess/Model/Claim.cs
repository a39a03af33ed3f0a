/*
 * One user claim, a type and value pair tied to a user by UserId.
 */
namespace TELTATRO.Identity.DataAccess.Model;

public class Claim
{
    public int ClaimId { get; set; }

    public string UserId { get; set; } = null!;

    public string ClaimType { get; set; } = null!;

    public string ClaimValue { get; set; } = null!;
}

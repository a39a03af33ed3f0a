/*
 * One page of claims, with the overall count and page size.
 */
namespace TELTATRO.Identity.UI.Core.Model;

public class ClaimList
{
    public List<Claim> Claims { get; set; }
    public long TotalCount { get; set; }
    public long PageSize { get; set; }
}

/*
 * One page of claims, with the total count and page size for paging.
 */
namespace TELTATRO.Identity.DataAccess.Model;

public class ClaimList
{
    public List<Claim> Claims { get; set; }
    public long TotalCount { get; set; }
    public long PageSize { get; set; }
}

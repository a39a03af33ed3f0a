/*
 * Tests UserQueries and RoleQueries directly on an HttpClient from Api. Each query must hit the
 * expected route, send the expected body and map the JSON answer onto the model. The error tests
 * call routes that have no answer, which come back with the body no route, and check how each
 * query passes that failure on.
 */
using TELTATRO.Identity.UI.Core.Queries;

namespace Security.Tests;

public class QueriesTests
{
    /// <summary>
    /// Shared roles payload with r1 Admin and r2 Editor, in that order.
    /// </summary>
    private const string Roles = """{"roles":[{"id":"r1","name":"Admin"},{"id":"r2","name":"Editor"}]}""";

    [Fact]
    public async Task UserQueriesRequestAndParseTheAdminApi()
    {
        var api = new Api()
            .On("GET /api/users", """{"users":[{"id":"u1","userName":"ann","email":"ann@example.com"}]}""")
            .On("GET /api/users/u1", """{"id":"u1","userName":"ann","firstName":"Ann","status":"Active"}""")
            .On("GET /api/users/u1/claims", """{"claims":[{"claimId":4,"userId":"u1","claimType":"tenant_code","claimValue":"T1"}]}""")
            .On("GET /api/users/u1/roles", Roles)
            .On("GET /api/users/u1/is-locked", """{"isLocked":true}""")
            .On("POST /api/users/roles-for-users", """{"u1":[{"id":"r1","name":"Admin"}],"u2":[]}""")
            .On("POST /api/users/is-locked-for-users", """{"u1":true,"u2":false}""")
            .On("GET /api/tenantusers/T1", """[{"id":"u1","userName":"ann"}]""");
        var queries = new UserQueries(api.Client());

        // The search text is escaped to a%20b and a fixed page size of 99999 is appended.
        var users = await queries.GetUsers("a b");
        // The list mapping is expected to leave Email null although the answer carries one.
        Assert.Equal(("u1", "ann", null), (users.Single().ID, users.Single().UserName, users.Single().Email));
        Assert.Equal("/api/users?searchText=a%20b&pageSize=99999", api.Calls[^1].PathAndQuery);
        var user = await queries.GetUser("u1");
        Assert.Equal(("ann", "Ann", "Active"), (user.UserName, user.FirstName, user.Status));
        var claim = (await queries.GetUserClaims("u1")).Single();
        Assert.Equal((4, "u1", "tenant_code", "T1"), (claim.ClaimId, claim.UserId, claim.ClaimType, claim.ClaimValue));
        Assert.Equal(["r1:Admin", "r2:Editor"], (await queries.GetUserRoles("u1")).Select(r => $"{r.Id}:{r.Name}"));
        Assert.True(await queries.TestIfUserIsLocked("u1"));

        // Both bulk queries post the IDs under Users and get back a map keyed by user ID, where u2
        // maps to an empty array or to false.
        var roles = await queries.GetRolesByUsers(["u1", "u2"]);
        Assert.Equal("""{"Users":["u1","u2"]}""", api.Body("POST /api/users/roles-for-users"));
        Assert.Equal(("Admin", 0), (roles["u1"].Single().Name, roles["u2"].Length));
        var locked = await queries.GetIsLockedStateByUsers(["u1", "u2"]);
        Assert.Equal("""{"Users":["u1","u2"]}""", api.Body("POST /api/users/is-locked-for-users"));
        Assert.Equal((true, false), (locked["u1"], locked["u2"]));
        // The tenant user list comes back as loose key/value objects, read here by the JSON name
        // userName.
        Assert.Equal("ann", (await queries.GetUserListForTenant("T1")).Single()["userName"]);
        // GetUserTenantClaim returns a found flag with the raw claims JSON instead of a parsed
        // list.
        var (found, tenantClaims) = await queries.GetUserTenantClaim("u1");
        Assert.True(found);
        Assert.Contains("\"claimValue\":\"T1\"", tenantClaims);
    }

    [Fact]
    public async Task UserQueriesThrowTheErrorBodyButTheTenantClaimReportsIt()
    {
        var queries = new UserQueries(new Api().Client());
        Func<Task>[] calls =
        [
            () => queries.GetUsers(), () => queries.GetUser("u1"), () => queries.GetUserClaims("u1"), () => queries.GetUserRoles("u1"),
            () => queries.GetRolesByUsers(["u1"]), () => queries.GetIsLockedStateByUsers(["u1"]), () => queries.GetUserListForTenant("T1")
        ];
        // Every query in the list throws an Exception whose message is the error body.
        foreach (var call in calls)
            Assert.Equal("no route", (await Assert.ThrowsAsync<Exception>(call)).Message);
        // GetUserTenantClaim instead reports a failure as false together with the body, without
        // throwing.
        Assert.Equal((false, "no route"), await queries.GetUserTenantClaim("u1"));
    }

    [Fact]
    public async Task RoleQueriesRequestAndParseTheAdminApi()
    {
        // GetUserRolesCSV calls the route spelled with a capital R in Roles.
        var api = new Api().On("GET /api/users/u1/Roles", Roles).On("GET /api/roles", Roles)
            .On("GET /api/roles/r1/users", """{"users":[{"id":"u1","userName":"ann","email":"ann@example.com"}]}""");
        var queries = new RoleQueries(api.Client());

        // Role names are joined with a comma and a space, in answer order.
        Assert.Equal("Admin, Editor", await queries.GetUserRolesCSV("u1"));
        Assert.Equal(["r1:Admin", "r2:Editor"], (await queries.GetRoles()).Select(r => $"{r.Id}:{r.Name}"));
        Assert.Equal("ann@example.com", (await queries.GetRoleUsers("r1", "ann ex")).Single().Email);
        Assert.Equal("/api/roles/r1/users?searchText=ann%20ex&pageSize=99999", api.Calls[^1].PathAndQuery);
        // An answer without roles gives NONE from the CSV query and an empty array from GetRoles.
        api.On("GET /api/users/u1/Roles", "{}").On("GET /api/roles", "{}");
        Assert.Equal(("NONE", 0), (await queries.GetUserRolesCSV("u1"), (await queries.GetRoles()).Length));
    }

    [Fact]
    public async Task RoleQueriesThrowTheErrorBodyOrNameTheApi()
    {
        var api = new Api().On("GET /api/roles", "", 404);
        var queries = new RoleQueries(api.Client());

        Assert.Equal("no route", (await Assert.ThrowsAsync<Exception>(() => queries.GetUserRolesCSV("u1"))).Message);
        Assert.Equal("no route", (await Assert.ThrowsAsync<Exception>(() => queries.GetRoleUsers("r1"))).Message);
        Assert.Equal("Not Found  at api: http://idp/api/", (await Assert.ThrowsAsync<Exception>(queries.GetRoles)).Message);
    }
}

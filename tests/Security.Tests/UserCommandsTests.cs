/*
 * Drives UserCommands against the fake Api and checks two things: what each command puts on the
 * wire, and how it reports results. Successes come back in several shapes: a (true, "") tuple, a
 * created id, a returned record, claims, or an empty error list. Failures come back as a false
 * flag with the response text, as a list of errors, or as a thrown Exception carrying the response
 * body. Routes for user u1 are answered, while calls for u2 fall through to the 404 "no route"
 * answer.
 */
using Newtonsoft.Json.Linq;
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.UI.Core.Commands;

namespace Security.Tests;

public class UserCommandsTests
{
    /// <summary>
    /// Builds a new record on each call because AddNewUser writes the returned id into it, and the
    /// test reads ID afterward.
    /// </summary>
    private static UserRecord Bea() => new() { UserName = "bea", Email = "bea@example.com", PhoneNumber = "555", FirstName = "Bea", LastName = "Berg" };

    [Fact]
    public async Task EachEndpointIsCalledAsTheAdminApiExpects()
    {
        var api = new Api();
        // These endpoints get empty 200 answers because only the request matters for them.
        foreach (var route in new[] { "POST /api/users/u1/roles", "DELETE /api/users/u1/roles/r1", "POST /api/users/u1/claims", "DELETE /api/users/u1/claims",
                     "POST /api/users/u1/change-password", "PUT /api/users/u1/email", "PUT /api/users/u1/phone-number", "POST /api/users/u1/unlock", "PUT /api/users/u1" })
            api.On(route, "");
        // Both create routes answer with id u9, which the tests expect to see in the returned
        // values.
        api.On("POST /api/users", """{"id":"u9"}""").On("POST /api/users/sign-up", """{"id":"u9"}""")
            .On("PUT /api/users/u1/profile", """{"claims":[{"claimId":1,"userId":"u1","claimType":"name","claimValue":"Ann Lee"}]}""");
        var commands = new UserCommands(api.Client());

        Assert.Equal((true, ""), await commands.AddUserRole("u1", "r1"));
        Assert.Equal("""{"roleId":"r1"}""", api.Body("POST /api/users/u1/roles"));
        Assert.Equal((true, ""), await commands.RemoveUserRole("u1", "r1"));
        Assert.Equal((true, ""), await commands.AddUserTenantClaim("u1", "T1"));
        Assert.Equal("""{"claimType":"tenant_code","claimValue":"T1"}""", api.Body("POST /api/users/u1/claims"));
        // The tenant claim goes out as URL-encoded query parameters, so "T 1" becomes T%201;
        // Calls[^1] is the most recent request, which is this DELETE.
        Assert.True(await commands.RemoveUserFromTenant("u1", "T 1"));
        Assert.Equal("/api/users/u1/claims?claimType=tenant_code&claimValue=T%201", api.Calls[^1].PathAndQuery);
        // On success ChangePassword returns an empty error list.
        Assert.Empty(await commands.ChangePassword("u1", "Abcdefg1"));
        Assert.Equal("""{"password":"Abcdefg1"}""", api.Body("POST /api/users/u1/change-password"));

        var bea = Bea();
        Assert.Equal((true, bea), await commands.AddNewUser(bea));
        // The request body is camelCase and has no id, while the record's ID is filled in
        // afterward from the response.
        Assert.Equal(("u9", """{"userName":"bea","email":"bea@example.com","phoneNumber":"555","firstName":"Bea","lastName":"Berg"}"""), (bea.ID, api.Body("POST /api/users")));

        var signUp = new SignUpModel("T1") { Name = "Bea Berg", Email = "bea@example.com", Phone = "5551234567", Password = "Abcdefg1" };
        Assert.Equal((true, "u9"), await commands.SignUpAsync(new SignUpCommand(signUp, ["r1"])));
        var sent = JObject.Parse(api.Body("POST /api/users/sign-up"));
        // The sign-up body uses PascalCase names, unlike the camelCase bodies above, and the email
        // is sent as Username along with the tenant code passed to SignUpModel.
        Assert.Equal(("bea@example.com", "Abcdefg1", "T1"), ((string)sent["Username"], (string)sent["Password"], (string)sent["TenantCode"]));

        var claims = await commands.UpdateUserProfileAsync("u1", new UserProfileModel { Name = "Ann Lee", Country = "NO" });
        Assert.Equal(("name", "Ann Lee"), (claims.Single().ClaimType, claims.Single().ClaimValue));
        var profile = JObject.Parse(api.Body("PUT /api/users/u1/profile"));
        Assert.Equal(("Ann Lee", "NO"), ((string)profile["Name"], (string)profile["Country"]));

        await commands.SetEmailAsync("u1", "ann@example.com");
        await commands.SetPhoneNumberAsync("u1", "555");
        await commands.UnlockUser("u1");
        await commands.UpdateUser(new UserRecord { ID = "u1", FirstName = "Ann" });
        // The email and phone bodies are camelCase, but the user update body uses PascalCase,
        // hence the FirstName lookup.
        Assert.Equal(("""{"email":"ann@example.com"}""", """{"phoneNumber":"555"}""", "Ann"), (api.Body("PUT /api/users/u1/email"),
            api.Body("PUT /api/users/u1/phone-number"), (string)JObject.Parse(api.Body("PUT /api/users/u1"))["FirstName"]));
        // These two commands are checked only by being called exactly once.
        Assert.Single(api.To("POST /api/users/u1/unlock"));
        Assert.Single(api.To("DELETE /api/users/u1/roles/r1"));
    }

    [Fact]
    public async Task FailuresAreReportedAsEachCommandPromises()
    {
        // A 400 with an errors array for password change, and plain-text 400 bodies for user
        // creation and sign-up.
        var api = new Api().On("POST /api/users/u1/change-password", """{"errors":["Too short","No digit"]}""", 400)
            .On("POST /api/users", "InvalidPassword: Too short", 400).On("POST /api/users/sign-up", "Hacking.", 400);
        var commands = new UserCommands(api.Client());

        // With no route for u2, role and tenant-claim commands return (false, body);
        // RemoveUserFromTenant returns only false.
        Assert.Equal((false, "no route"), await commands.AddUserRole("u2", "r1"));
        Assert.Equal((false, "no route"), await commands.RemoveUserRole("u2", "r1"));
        Assert.Equal((false, "no route"), await commands.AddUserTenantClaim("u2", "T1"));
        Assert.False(await commands.RemoveUserFromTenant("u2", "T1"));
        // ChangePassword returns the errors array parsed from the 400 body.
        Assert.Equal(["Too short", "No digit"], await commands.ChangePassword("u1", "abc"));
        // A creation rejection whose body starts with InvalidPassword gives (false, null) rather
        // than throwing; the duplicate-name answer set below makes the same call throw.
        Assert.Equal((false, null), await commands.AddNewUser(Bea()));
        Assert.Equal((false, "Hacking."), await commands.SignUpAsync(new SignUpCommand(new SignUpModel("T1"), [])));

        // Replaces the earlier answer, because On overwrites by route.
        api.On("POST /api/users", "DuplicateUserName: taken", 400);
        Func<Task>[] throwing =
        [
            () => commands.AddNewUser(Bea()), () => commands.ChangePassword("u2", "Abcdefg1"), () => commands.UpdateUserProfileAsync("u2", new()),
            () => commands.SetEmailAsync("u2", "a@b.c"), () => commands.SetPhoneNumberAsync("u2", "555"), () => commands.UnlockUser("u2"),
            () => commands.UpdateUser(new UserRecord { ID = "u2" })
        ];
        // All calls run concurrently; ThrowsAsync requires exactly Exception, not a subclass, and
        // each message must equal the response body.
        var messages = await Task.WhenAll(throwing.Select(async call => (await Assert.ThrowsAsync<Exception>(call)).Message));
        // Only the first call reaches an answered route; the other six hit the 404 answer.
        Assert.Equal(["DuplicateUserName: taken", .. Enumerable.Repeat("no route", 6)], messages);
    }
}

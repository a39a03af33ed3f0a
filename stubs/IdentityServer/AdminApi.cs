// The Identity Admin API of the identity server stand-in: each endpoint a thin call on ASP.NET Core
// Identity's UserManager/RoleManager. Every request needs a bearer token valid for the admin scope.
using System.Text.Json;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using TELTATRO.Identity.DataAccess.Model;
using SecurityClaim = System.Security.Claims.Claim;

namespace IdentityServer;

public static class AdminApi
{
    public const string Scope = "identity_admin_api";
    private const string TenantClaim = "tenant_code";
    private static readonly string[] ProfileClaims = { "name", "website", "profile", "address" };

    public record UserIds(string[] Users);
    public record RoleBody(string RoleId);
    public record ClaimBody(string ClaimType, string ClaimValue);
    public record PasswordBody(string Password);
    public record EmailBody(string Email);
    public record PhoneBody(string PhoneNumber);
    // SignUpCommand's shape (it has no constructor a JSON reader can use).
    public record SignUpBody(string FirstName, string LastName, string Email, bool EmailConfirmed, string Username,
        string PhoneNumber, bool PhoneNumberConfirmed, string Password, string ConfirmPassword, string[] Roles, string TenantCode);

    public static void MapAdminApi(this WebApplication app)
    {
        app.UseWhen(c => c.Request.Path.StartsWithSegments("/api"), api => api.Use(async (context, next) =>
        {
            string header = context.Request.Headers.Authorization;
            var validator = context.RequestServices.GetRequiredService<ITokenValidator>();
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                || (await validator.ValidateAccessTokenAsync(header[7..].Trim(), Scope)).IsError)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next();
        }));

        var api = app.MapGroup("/api");

        api.MapGet("users", async (UserManager<UserIdentity> users, string? searchText, int? pageSize) =>
            new { users = (await Find(users.Users, searchText)).Take(pageSize ?? int.MaxValue).Select(View) });

        api.MapGet("users/{id}", async (string id, UserManager<UserIdentity> users) =>
            await users.FindByIdAsync(id) is { } user ? Results.Json(View(user)) : Results.Text("null", "application/json"));

        api.MapGet("users/{id}/claims", async (string id, IdentityDbContext<UserIdentity> db) =>
            new { claims = await ClaimsOf(db, id) });

        api.MapGet("users/{id}/roles", async (string id, UserManager<UserIdentity> users, RoleManager<IdentityRole> roles) =>
            new { roles = await RolesOf(users, roles, id) });

        api.MapGet("users/{id}/is-locked", async (string id, UserManager<UserIdentity> users) =>
            new { isLocked = await IsLocked(users, id) });

        api.MapPost("users/roles-for-users", async (UserIds body, UserManager<UserIdentity> users, RoleManager<IdentityRole> roles) =>
        {
            var result = new Dictionary<string, object[]>();
            foreach (var id in body.Users ?? []) result[id] = await RolesOf(users, roles, id);
            return result;
        });

        api.MapPost("users/is-locked-for-users", async (UserIds body, UserManager<UserIdentity> users) =>
        {
            var result = new Dictionary<string, bool>();
            foreach (var id in body.Users ?? []) result[id] = await IsLocked(users, id);
            return result;
        });

        api.MapGet("tenantusers/{tenantCode}", async (string tenantCode, UserManager<UserIdentity> users) =>
            (await users.GetUsersForClaimAsync(new SecurityClaim(TenantClaim, tenantCode))).Select(View));

        api.MapGet("roles", async (RoleManager<IdentityRole> roles) =>
            new { roles = await roles.Roles.Select(r => new { r.Id, r.Name }).ToListAsync() });

        api.MapGet("roles/{roleId}/users", async (string roleId, string? searchText, UserManager<UserIdentity> users, RoleManager<IdentityRole> roles) =>
            await roles.FindByIdAsync(roleId) is { } role
                ? Results.Json(new { users = (await Find(await users.GetUsersInRoleAsync(role.Name), searchText)).Select(View) })
                : Missing("Role"));

        api.MapPost("users/{id}/roles", (string id, RoleBody body, UserManager<UserIdentity> users, RoleManager<IdentityRole> roles) =>
            WithUser(users, id, async user => await roles.FindByIdAsync(body.RoleId) is { } role
                ? Done(await users.AddToRoleAsync(user, role.Name))
                : Missing("Role")));

        api.MapDelete("users/{id}/roles/{roleId}", (string id, string roleId, UserManager<UserIdentity> users, RoleManager<IdentityRole> roles) =>
            WithUser(users, id, async user => await roles.FindByIdAsync(roleId) is { } role
                ? Done(await users.RemoveFromRoleAsync(user, role.Name))
                : Missing("Role")));

        api.MapPost("users/{id}/claims", (string id, ClaimBody body, UserManager<UserIdentity> users) =>
            WithUser(users, id, async user => Done(await users.AddClaimAsync(user, new SecurityClaim(body.ClaimType, body.ClaimValue)))));

        api.MapDelete("users/{id}/claims", (string id, string claimType, string claimValue, UserManager<UserIdentity> users) =>
            WithUser(users, id, async user => Done(await users.RemoveClaimAsync(user, new SecurityClaim(claimType, claimValue)))));

        api.MapPost("users/{id}/change-password", (string id, PasswordBody body, UserManager<UserIdentity> users) =>
            WithUser(users, id, async user =>
            {
                var result = await users.ResetPasswordAsync(user, await users.GeneratePasswordResetTokenAsync(user), body.Password);
                return result.Succeeded ? Results.Ok() : Results.BadRequest(new { errors = result.Errors.Select(e => e.Description) });
            }));

        api.MapPost("users", async (UserRecord body, UserManager<UserIdentity> users) =>
        {
            var user = NewUser(body.UserName, body.Email, body.PhoneNumber, body.FirstName, body.LastName);
            var result = await users.CreateAsync(user);
            return result.Succeeded
                ? Results.Json(new { id = user.Id })
                : Results.Text(string.Join("\n", result.Errors.Select(e => $"{e.Code}: {e.Description}")), statusCode: 400);
        });

        api.MapPost("users/sign-up", async (SignUpBody body, UserManager<UserIdentity> users, RoleManager<IdentityRole> roles) =>
        {
            // A sign-up form never sends these, so a request carrying them was not made by one.
            if (body.EmailConfirmed || body.PhoneNumberConfirmed || body.ConfirmPassword != body.Password)
                return Results.Text("Hacking.", statusCode: 400);
            if (!string.IsNullOrEmpty(body.Email) && await users.FindByEmailAsync(body.Email) != null)
                return Results.Text("The e-mail address is already taken.", statusCode: 400);
            if (!string.IsNullOrEmpty(body.Username) && await users.FindByNameAsync(body.Username) != null)
                return Results.Text("The user name is already taken.", statusCode: 400);

            var user = NewUser(body.Username, body.Email, body.PhoneNumber, body.FirstName, body.LastName);
            var result = await users.CreateAsync(user, body.Password ?? string.Empty);
            if (!result.Succeeded) return Text(result);
            foreach (var roleId in body.Roles ?? [])
                if (await roles.FindByIdAsync(roleId) is { } role) await users.AddToRoleAsync(user, role.Name);
            if (!string.IsNullOrEmpty(body.TenantCode))
                await users.AddClaimAsync(user, new SecurityClaim(TenantClaim, body.TenantCode));
            return Results.Json(new { id = user.Id });
        });

        api.MapPut("users/{id}/profile", (string id, UserProfileModel body, UserManager<UserIdentity> users, IdentityDbContext<UserIdentity> db) =>
            WithUser(users, id, async user =>
            {
                string[] address = { body.StreetAddress, body.Locality, body.Region, body.PostalCode, body.Country };
                var values = new Dictionary<string, string>
                {
                    ["name"] = body.Name, ["website"] = body.Website, ["profile"] = body.Profile,
                    ["address"] = address.All(string.IsNullOrEmpty) ? null : JsonSerializer.Serialize(new
                    {
                        street_address = body.StreetAddress, locality = body.Locality, region = body.Region,
                        postal_code = body.PostalCode, country = body.Country
                    })
                };
                var result = await users.RemoveClaimsAsync(user, (await users.GetClaimsAsync(user)).Where(c => ProfileClaims.Contains(c.Type)));
                if (result.Succeeded)
                    result = await users.AddClaimsAsync(user, values.Where(v => !string.IsNullOrEmpty(v.Value)).Select(v => new SecurityClaim(v.Key, v.Value)));
                return result.Succeeded ? Results.Json(new { claims = await ClaimsOf(db, id) }) : Text(result);
            }));

        api.MapPut("users/{id}/email", (string id, EmailBody body, UserManager<UserIdentity> users) =>
            WithUser(users, id, async user => Done(await users.SetEmailAsync(user, body.Email))));

        api.MapPut("users/{id}/phone-number", (string id, PhoneBody body, UserManager<UserIdentity> users) =>
            WithUser(users, id, async user => Done(await users.SetPhoneNumberAsync(user, body.PhoneNumber))));

        api.MapPost("users/{id}/unlock", (string id, UserManager<UserIdentity> users) =>
            WithUser(users, id, async user =>
            {
                var result = await users.SetLockoutEndDateAsync(user, null);
                return Done(result.Succeeded ? await users.ResetAccessFailedCountAsync(user) : result);
            }));

        api.MapPut("users/{id}", (string id, UserRecord body, UserManager<UserIdentity> users) =>
            WithUser(users, id, async user =>
            {
                user.UserName = body.UserName ?? user.UserName;
                user.Email = body.Email ?? user.Email;
                user.PhoneNumber = body.PhoneNumber ?? user.PhoneNumber;
                user.FirstName = body.FirstName ?? user.FirstName;
                user.LastName = body.LastName ?? user.LastName;
                return Done(await users.UpdateAsync(user));
            }));
    }

    private static UserIdentity NewUser(string userName, string email, string phoneNumber, string firstName, string lastName) => new()
    {
        UserName = userName, Email = email, PhoneNumber = phoneNumber, FirstName = firstName, LastName = lastName, Status = "Active"
    };

    private static IResult Missing(string what) => Results.Text($"{what} not found.", statusCode: 404);

    private static object View(UserIdentity u) => new
    {
        u.Id, u.UserName, u.Email, u.EmailConfirmed, u.PhoneNumber, u.PhoneNumberConfirmed,
        u.FirstName, u.LastName, u.Status, u.LockoutEnd, u.LockoutEnabled
    };

    private static async Task<IEnumerable<UserIdentity>> Find(IEnumerable<UserIdentity> users, string searchText)
    {
        var all = users is IQueryable<UserIdentity> query ? await query.ToListAsync() : users.ToList();
        return string.IsNullOrEmpty(searchText) ? all : all.Where(u =>
            (u.UserName ?? "").Contains(searchText, StringComparison.OrdinalIgnoreCase)
            || (u.Email ?? "").Contains(searchText, StringComparison.OrdinalIgnoreCase));
    }

    private static Task<List<object>> ClaimsOf(IdentityDbContext<UserIdentity> db, string id) =>
        db.UserClaims.Where(c => c.UserId == id)
            .Select(c => (object)new { claimId = c.Id, c.UserId, c.ClaimType, c.ClaimValue }).ToListAsync();

    private static async Task<object[]> RolesOf(UserManager<UserIdentity> users, RoleManager<IdentityRole> roles, string id)
    {
        if (await users.FindByIdAsync(id) is not { } user) return [];
        var names = await users.GetRolesAsync(user);
        return await roles.Roles.Where(r => names.Contains(r.Name)).Select(r => (object)new { r.Id, r.Name }).ToArrayAsync();
    }

    private static async Task<bool> IsLocked(UserManager<UserIdentity> users, string id) =>
        await users.FindByIdAsync(id) is { } user && await users.IsLockedOutAsync(user);

    private static async Task<IResult> WithUser(UserManager<UserIdentity> users, string id, Func<UserIdentity, Task<IResult>> action) =>
        await users.FindByIdAsync(id) is { } user ? await action(user) : Missing("User");

    private static IResult Done(IdentityResult result) => result.Succeeded ? Results.Ok() : Text(result);

    private static IResult Text(IdentityResult result) =>
        Results.Text(string.Join("\n", result.Errors.Select(e => e.Description)), statusCode: 400);
}

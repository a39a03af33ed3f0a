// Stand-in for the maker's identity server, which can't be had here: issues tokens (client credentials
// for the Identity Admin API, the "device_pin" grant for mobile devices), serves the Identity Admin API
// over ASP.NET Core Identity kept in memory, and answers the captcha verify call. Users, roles and
// devices are seeded from appsettings.json at start.
using IdentityServer;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using TELTATRO.Identity.Core.Identity;
using TELTATRO.Identity.Core.MobileDevice;
using TELTATRO.Identity.DataAccess.Model;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<IdentityDbContext<UserIdentity>>(o => o.UseInMemoryDatabase("identity"));
builder.Services.AddIdentity<UserIdentity, IdentityRole>(o =>
    {
        // The product's own password rule: 8+ characters, a digit and a capital.
        o.Password.RequiredLength = 8;
        o.Password.RequireDigit = true;
        o.Password.RequireUppercase = true;
        o.Password.RequireLowercase = false;
        o.Password.RequireNonAlphanumeric = false;
        // Phone numbers (spaces, +) are user names too.
        o.User.AllowedUserNameCharacters = string.Empty;
        o.User.RequireUniqueEmail = false;
    })
    .AddEntityFrameworkStores<IdentityDbContext<UserIdentity>>()
    .AddDefaultTokenProviders();

builder.Services.AddSingleton<IDeviceRegistrationService, InMemoryDeviceRegistrationService>();

builder.Services.AddIdentityServer()
    .AddDeveloperSigningCredential(persistKey: false)
    .AddInMemoryApiResources(new[]
    {
        new ApiResource(AdminApi.Scope),
        new ApiResource("mobile_api", new[] { "device_id", "tenant_code", "device_number" })
    })
    .AddInMemoryClients(new[]
    {
        new Client
        {
            ClientId = "identity_ui",
            ClientSecrets = { new Secret("identity_ui_secret".Sha256()) },
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            AllowedScopes = { AdminApi.Scope }
        },
        new Client
        {
            ClientId = "mobile_app",
            ClientSecrets = { new Secret("mobile_secret".Sha256()) },
            AllowedGrantTypes = { "device_pin" },
            AllowedScopes = { "mobile_api" }
        }
    })
    .AddExtensionGrantValidator<DevicePinGrantValidator>();

var app = builder.Build();

await Seed(app.Services, app.Configuration);

app.UseIdentityServer();
app.MapAdminApi();

// Answers as the captcha service's siteverify does: success only for the configured secret and a token.
app.MapPost("/recaptcha/api/siteverify", async (HttpRequest request, IConfiguration configuration) =>
{
    var form = await request.ReadFormAsync();
    string error = form["secret"] != configuration["Captcha:Secret"] ? "invalid-input-secret"
        : string.IsNullOrEmpty(form["response"]) ? "missing-input-response" : null;
    return error == null
        ? Results.Json(new Dictionary<string, object> { ["success"] = true })
        : Results.Json(new Dictionary<string, object> { ["success"] = false, ["error-codes"] = new[] { error } });
});

app.Run();

static async Task Seed(IServiceProvider services, IConfiguration configuration)
{
    using var scope = services.CreateScope();
    var roles = scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>();
    var users = scope.ServiceProvider.GetRequiredService<UserManager<UserIdentity>>();

    foreach (var section in configuration.GetSection("Seed:Roles").GetChildren())
        Check(await roles.CreateAsync(section.Get<IdentityRole>()));

    foreach (var section in configuration.GetSection("Seed:Users").GetChildren())
    {
        var user = section.Get<UserIdentity>();
        user.Status ??= "Active";
        Check(await users.CreateAsync(user, section["Password"]));
        foreach (var roleId in section.GetSection("Roles").Get<string[]>() ?? [])
            Check(await users.AddToRoleAsync(user, (await roles.FindByIdAsync(roleId)).Name));
        foreach (var claim in section.GetSection("Claims").GetChildren())
            Check(await users.AddClaimAsync(user, new System.Security.Claims.Claim(claim.Key, claim.Value)));
    }

    static void Check(IdentityResult result)
    {
        if (!result.Succeeded)
            throw new InvalidOperationException(string.Join("\n", result.Errors.Select(e => e.Description)));
    }
}

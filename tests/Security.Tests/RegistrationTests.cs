/*
 * Checks the service registration behind the UI. Every type the components inject must resolve,
 * the main interfaces must map to the UI core classes, and a configured confirmation sender must
 * be kept. The admin API token must be fetched with client credentials, sent as a bearer header
 * and reused while it is valid. Token validity itself is tested on IdentityAdminToken.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.Identity.DataAccess.Auth;
using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Queries;
using TELTATRO.Identity.UI.Components.EndUser;
using TELTATRO.Identity.UI.Core.Commands;
using TELTATRO.Identity.UI.Core.Configuration;
using TELTATRO.Identity.UI.Core.Queries;
using IUserQueries = TELTATRO.Identity.DataAccess.Queries.IUserQueries;
using TELTATRO.Identity.UI.Core.Services;
using TELTATRO.Identity.UI.Core.Validators;

namespace Security.Tests;

public class RegistrationTests
{
    [Fact]
    public void EveryServiceTheComponentsInjectResolvesToUiCoresImplementation()
    {
        using var ctx = Host.Ui(new Api());
        // Collects by reflection the distinct types of properties marked [Inject], public or not,
        // on every component in the components assembly. The count of 11 fails when one is added
        // or removed, so the resolve check below cannot silently miss a new one.
        var injected = typeof(SignupComponent).Assembly.GetTypes().Where(typeof(IComponent).IsAssignableFrom)
            .SelectMany(t => t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(p => p.IsDefined(typeof(InjectAttribute))).Select(p => p.PropertyType).Distinct().ToList();

        Assert.Equal(11, injected.Count);
        Assert.All(injected, t => Assert.NotNull(ctx.Services.GetRequiredService(t)));
        Assert.IsType<UserCommands>(ctx.Services.GetRequiredService<IUserCommands>());
        Assert.IsType<UserQueries>(ctx.Services.GetRequiredService<IUserQueries>());
        Assert.IsType<RoleQueries>(Host.Services(new Api()).GetRequiredService<IRoleQueries>());
        Assert.IsType<DefaultConfirmationEmailSender>(ctx.Services.GetRequiredService<IConfirmationEmailSender>());
        Assert.IsType<CaptchaValidator>(ctx.Services.GetRequiredService<ICaptchaValidator>());
        Assert.IsType<EmailSender>(ctx.Services.GetRequiredService<IEmailSender>());
        Assert.Equal("http://idp/recaptcha/api/siteverify", ctx.Services.GetRequiredService<GoogleCaptchaConfiguration>().CaptchaVerifyUrl);
    }

    [Fact]
    public void AConfiguredConfirmationEmailSenderWins()
    {
        // A null publisher factory is enough here, because the sender is only compared by
        // reference.
        var own = new DefaultConfirmationEmailSender(null);
        var services = new ServiceCollection().AddIdentityUI(new Api(), configuration: new IdentityUIConfiguration { ConfirmationEmailSender = own });
        Assert.Same(own, services.BuildServiceProvider().GetRequiredService<IConfirmationEmailSender>());
    }

    /// <summary>
    /// With expires_in 3600, one token serves all three calls. With 5 seconds the token is already
    /// inside the ten-second margin, so each call fetches a new one, three in all.
    /// </summary>
    [Theory]
    [InlineData(3600, 1)]
    [InlineData(5, 3)]
    public async Task TheTokenIsSentAsBearerAndReusedUntilItIsNoLongerValid(int expiresIn, int tokenRequests)
    {
        var api = new Api().On("POST /connect/token", $$"""{"access_token":"t1","expires_in":{{expiresIn}}}""").On("GET /api/roles", """{"roles":[]}""")
            .On("POST /api/users/u1/unlock", "");
        var services = Host.Services(api);
        await services.GetRequiredService<IRoleQueries>().GetRoles();
        await services.GetRequiredService<IRoleQueries>().GetRoles();
        await services.GetRequiredService<IUserCommands>().UnlockUser("u1");

        Assert.Equal(tokenRequests, api.To("POST /connect/token").Count());
        // The token request is a client-credentials form carrying the client ID, the secret and
        // the identity_admin_api scope.
        Assert.Equal("grant_type=client_credentials&client_id=ui&client_secret=s3cret&scope=identity_admin_api", api.Body("POST /connect/token"));
        // Every API call carries the token as a bearer header, whether it was fetched anew or
        // reused.
        Assert.Equal(["Bearer t1", "Bearer t1", "Bearer t1"], api.Calls.Where(c => c.Route != "POST /connect/token").Select(c => c.Auth));
    }

    [Fact]
    public async Task ARefusedTokenRequestThrowsItsBody()
    {
        var api = new Api().On("POST /connect/token", """{"error":"invalid_client"}""", 400);
        var provider = Host.Services(api).GetRequiredService<IIdentityAdminApiAccessTokenProvider>();
        // A refused token request throws an Exception carrying the raw error body.
        Assert.Equal("""{"error":"invalid_client"}""", (await Assert.ThrowsAsync<Exception>(() => provider.GetAccessTokenAsync())).Message);
    }

    /// <summary>
    /// A token counts as valid only while its expiry is more than ten seconds away: 60 seconds
    /// ahead passes and 5 seconds fails.
    /// </summary>
    [Theory]
    [InlineData(60, true)]
    [InlineData(5, false)]
    public void TokenIsValidOnlyMoreThanTenSecondsBeforeItExpires(int seconds, bool valid) =>
        Assert.Equal(valid, new IdentityAdminToken("t", DateTime.UtcNow.AddSeconds(seconds)).IsValid());
}

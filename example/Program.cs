// The Blazor host of the example: every component of the kit on one page each, against the
// stand-in identity server.
using Example;
using Microsoft.AspNetCore.Authentication.Cookies;
using TELTATRO.Identity.UI.Core.Configuration;
using TELTATRO.Identity.UI.Core.Extensions;
using TELTATRO.IdentityClient.Configuration;
using TELTATRO.Messaging.Core.ServiceBus;

var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
// Serves the framework's script from the build output in any environment, not only Development.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddB3IdentityUIComponents(
    config.GetSection("Auth").Get<AuthConfiguration>(),
    new FileSagaPublisherFactory(config["Saga:OutboxFolder"], config["Saga:QueueName"]),
    config.GetSection("IdentityUI").Get<IdentityUIConfiguration>(),
    null);
builder.Services.Configure<EmailConfiguration>(config.GetSection("Email"));

builder.Services.AddLocalization();
builder.Services.AddHttpContextAccessor();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(o => { o.LoginPath = "/Login"; o.ReturnUrlParameter = "redirectUri"; });
builder.Services.AddAuthorization();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();

app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();

/*
 * Provides the test doubles and wiring that the security tests share. Api is an in-memory HTTP
 * handler that returns a canned answer for each method and path and records every request.
 * FixedHttpContext supplies a context whose remote address is loopback, and SentEmails keeps sent
 * messages in a list. Host registers the UI services so that every factory-built HttpClient goes
 * through one Api. Its Ui method builds a bUnit context whose user is authorized and carries name
 * identifier u1. Tests set answers with On before calling, then read Calls to check routes, query
 * strings and bodies.
 */
using System.Net;
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.IdentityClient.Configuration;
using TELTATRO.Identity.UI.Core.Configuration;
using TELTATRO.Identity.UI.Core.Extensions;
using TELTATRO.Messaging.Core.ServiceBus;

namespace Security.Tests;

/// <summary>
/// Route is the method plus the absolute path and serves as the lookup key; PathAndQuery keeps the
/// query string; Auth or Body is null when the request had no Authorization header or no content.
/// </summary>
public record Call(string Route, string PathAndQuery, string Auth, string Body);

/// <summary>Answers canned bodies per "METHOD /path" (404 otherwise) and records every request.</summary>
public sealed class Api : HttpMessageHandler
{
    /// <summary>
    /// Keyed by route, so a later On for the same route replaces the earlier answer, which tests
    /// use to change a response partway through.
    /// </summary>
    private readonly Dictionary<string, (int Status, string Body)> _answers = new();
    public List<Call> Calls { get; } = new();

    /// <summary>
    /// Every instance starts with a token-endpoint answer, so a POST there succeeds without any
    /// setup.
    /// </summary>
    public Api() => On("POST /connect/token", """{"access_token":"t1","expires_in":3600}""");

    public Api On(string route, string body, int status = 200)
    {
        _answers[route] = (status, body);
        return this;
    }

    public IEnumerable<Call> To(string route) => Calls.Where(c => c.Route == route);
    /// <summary>
    /// Takes the most recent matching call, and throws if the route was never called.
    /// </summary>
    public string Body(string route) => To(route).Last().Body;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        // The key uses AbsolutePath, so the query string never affects matching: a DELETE to the
        // claims path with query parameters still matches the plain claims route.
        var route = $"{request.Method} {request.RequestUri!.AbsolutePath}";
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(ct);
        // Guarded by a lock because tests may issue several requests at once through Task.WhenAll.
        lock (Calls) Calls.Add(new(route, request.RequestUri.PathAndQuery, request.Headers.Authorization?.ToString(), body));
        // Unmatched routes answer 404 with the text "no route", which the failure tests expect
        // back as the reported error.
        var (status, text) = _answers.TryGetValue(route, out var a) ? a : (404, "no route");
        return new HttpResponseMessage((HttpStatusCode)status) { Content = new StringContent(text) };
    }

    /// <summary>
    /// The base address ends in a slash, so relative request paths resolve under the api segment
    /// instead of replacing it.
    /// </summary>
    public HttpClient Client() => new(this) { BaseAddress = new Uri("http://idp/api/") };
}

public sealed class FixedHttpContext : IHttpContextAccessor
{
    /// <summary>
    /// A loopback remote address gives code that reads the caller's IP a non-null value.
    /// </summary>
    public HttpContext HttpContext { get; set; } = new DefaultHttpContext { Connection = { RemoteIpAddress = IPAddress.Loopback } };
}

public sealed class SentEmails : IEmailSender
{
    public List<(string To, string Subject, string Body)> Sent { get; } = new();

    public Task SendEmailAsync(string email, string subject, string htmlMessage)
    {
        Sent.Add((email, subject, htmlMessage));
        return Task.CompletedTask;
    }
}

/// <summary>The host's side of the registration: UI.Core's services over <see cref="Api"/>, plus what a Blazor host adds.</summary>
public static class Host
{
    public static string NewFolder() => Path.Combine(Path.GetTempPath(), "security-tests", Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Registers the UI components with fixed test settings and a file-backed saga publisher
    /// writing to outbox, or to a fresh temp folder when outbox is null.
    /// </summary>
    public static IServiceCollection AddIdentityUI(this IServiceCollection services, Api api, string outbox = null,
        IdentityUIConfiguration configuration = null)
    {
        services.AddB3IdentityUIComponents(
            new AuthConfiguration { IdentityApiUrl = "http://idp/api", Authority = "http://idp", ClientId = "ui", ClientSecret = "s3cret", Scope = "identity_admin_api" },
            new FileSagaPublisherFactory(outbox ?? NewFolder(), "confirmations"),
            configuration ?? new IdentityUIConfiguration { GoogleCaptchaSecretKey = "secret", GoogleCaptchaVerifyUrl = "http://idp/recaptcha/api/siteverify" },
            null);
        // The factory returns the same Api instance for every client, so all API traffic lands in
        // one Calls list.
        services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => api));
        services.AddLogging().AddLocalization();
        services.AddSingleton<IHttpContextAccessor, FixedHttpContext>();
        services.Configure<EmailConfiguration>(e => (e.FromName, e.FromEmail) = ("Support", "support@example.com"));
        return services;
    }

    public static IServiceProvider Services(Api api) => new ServiceCollection().AddIdentityUI(api).BuildServiceProvider();

    public static BunitContext Ui(Api api, string outbox = null, IEmailSender emails = null)
    {
        var ctx = new BunitContext();
        // Registered only when a sink is passed, letting a test read what the component sends.
        if (emails != null) ctx.Services.AddSingleton(emails);
        ctx.Services.AddIdentityUI(api, outbox);
        // The user is marked authorized and given name identifier u1, the id that the fake API
        // routes answer for.
        var auth = ctx.AddAuthorization();
        auth.SetAuthorized("ann");
        auth.SetClaims(new Claim(ClaimTypes.NameIdentifier, "u1"));
        return ctx;
    }
}

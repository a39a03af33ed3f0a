/*
 * Keeps one client-credentials token per instance. While IsValid holds, the cached token is
 * returned. Otherwise the client id, secret and scope are posted as a form to the token endpoint,
 * and access_token and expires_in are read from the JSON reply. A failed status throws with the
 * reply body as the message and keeps the old token. The field is read and written without a lock,
 * so concurrent callers holding an expired token may each fetch a new one.
 */
using Newtonsoft.Json.Linq;

using TELTATRO.Common.OtherExtensions;
using TELTATRO.Identity.DataAccess.Auth;
using TELTATRO.IdentityClient.Configuration;

namespace TELTATRO.Identity.UI.Core.Auth;

/// <summary>
/// Gets a client-credentials token for the Identity Admin API from {Authority}/connect/token and
/// keeps it until it is no longer valid.
/// </summary>
public class IdentityAdminApiAccessTokenProvider : IIdentityAdminApiAccessTokenProvider
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IAuthConfiguration _authConfiguration;
    private IdentityAdminToken? _token;

    public IdentityAdminApiAccessTokenProvider(IHttpClientFactory httpClientFactory, IAuthConfiguration authConfiguration)
    {
        _httpClientFactory = httpClientFactory;
        _authConfiguration = authConfiguration;
    }

    public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
    {
        if (_token != null && _token.IsValid())
        {
            return _token.AccessToken;
        }

        using HttpClient client = _httpClientFactory.CreateClient();
        using FormUrlEncodedContent content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "grant_type", "client_credentials" },
            { "client_id", _authConfiguration.ClientId },
            { "client_secret", _authConfiguration.ClientSecret },
            { "scope", _authConfiguration.Scope }
        });
        HttpResponseMessage responseMessage = await client.PostAsync(_authConfiguration.Authority.EnsureLastSlash() + "connect/token", content, cancellationToken);
        string contentResponse = await responseMessage.Content.ReadAsStringAsync(cancellationToken);

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        JObject jsonObject = JObject.Parse(contentResponse);
        // The expiry is counted from when the reply is read, not from when the request was sent:
        // an expires_in of 3600 read at 10:00:00 UTC stores 11:00:00 UTC.
        _token = new IdentityAdminToken((string)jsonObject["access_token"], DateTime.UtcNow.AddSeconds((int)jsonObject["expires_in"]));
        return _token.AccessToken;
    }
}

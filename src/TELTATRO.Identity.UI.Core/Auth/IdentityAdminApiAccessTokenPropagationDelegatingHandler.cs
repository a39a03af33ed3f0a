/*
 * Serves as a handler in an HttpClient pipeline: before each send it awaits the token provider and
 * only then passes the request to the inner handler, so a failed token fetch stops the request
 * from being sent.
 */
using System.Net.Http.Headers;

using TELTATRO.Identity.DataAccess.Auth;

namespace TELTATRO.Identity.UI.Core.Auth;

/// <summary>
/// Puts the Identity Admin API access token on every request as a Bearer token.
/// </summary>
public class IdentityAdminApiAccessTokenPropagationDelegatingHandler : DelegatingHandler
{
    private readonly IIdentityAdminApiAccessTokenProvider _tokenProvider;

    public IdentityAdminApiAccessTokenPropagationDelegatingHandler(IIdentityAdminApiAccessTokenProvider tokenProvider)
    {
        _tokenProvider = tokenProvider;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Assigning the header replaces any Authorization value the caller had already set.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _tokenProvider.GetAccessTokenAsync(cancellationToken));
        return await base.SendAsync(request, cancellationToken);
    }
}

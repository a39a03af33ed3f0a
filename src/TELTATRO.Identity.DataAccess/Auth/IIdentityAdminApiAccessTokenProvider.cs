namespace TELTATRO.Identity.DataAccess.Auth;

/// <summary>
/// Interfejs IdentityAdminAPI związane z pobieraniem tokenu i jego użytkowaniem.
/// </summary>
public interface IIdentityAdminApiAccessTokenProvider
{

    /// <summary>
    /// Zwraca Access Token, odrzucając go jeżeli już wygasł i uzyska nowy.
    /// </summary>
    Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default);
}

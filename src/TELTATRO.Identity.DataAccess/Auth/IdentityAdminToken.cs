namespace TELTATRO.Identity.DataAccess.Auth;

/// <summary>
/// IdentityAdminAPI związane z pobieraniem tokenu i jego użytkowaniem.
/// </summary>
public class IdentityAdminToken
{
    /// <summary>
    /// Konstuktor IdentityAdminToken
    /// </summary>
    /// <param name="accessToken">Access Token</param>
    /// <param name="expireAt">Data wygaśnięcia tokena</param>
    public IdentityAdminToken(string accessToken, DateTime expireAt)
    {
        // The token is stored as given; nothing here checks that it is non-empty or that the
        // expiry lies in the future.
        AccessToken = accessToken;
        ExpireAt = expireAt;
    }

    /// <summary>
    /// Access Token
    /// </summary>
    public string AccessToken { get; }

    /// <summary>
    /// Godzina i data na którą zapadnie się bilet tożsamości.
    /// </summary>
    public DateTime ExpireAt { get; }

    /// <summary>
    /// Określa czy aktualne na bilet tożsamości.
    /// </summary>
    public bool IsValid()
    {
        // A ten-second margin treats a token as expired early, so one expiring at 12:00:05 is
        // already invalid at 11:59:56 UTC; ExpireAt must be in UTC for this comparison to hold.
        return ExpireAt > DateTime.UtcNow.AddSeconds(10);
    }
}

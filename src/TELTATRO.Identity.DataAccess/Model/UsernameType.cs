namespace TELTATRO.Identity.DataAccess.Model;

/// <summary>
/// Typy nazw logowania obsługiwane przez kontroler.
/// </summary>
public enum UsernameType { Email, Phone }

// Stand-in for the maker's libraries TELTATRO.Common, TELTATRO.Data.Core and TELTATRO.IdentityClient (not served by any registry): the members the product calls.
using System.Collections.Generic;

namespace TELTATRO.Common.OtherExtensions
{
    public static class StringFunctions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static string EnsureLastSlash(this string value) => value.EndsWith('/') ? value : value + "/";
    }
}

namespace TELTATRO.Common.Tenancy
{
    public class Tenant
    {
        public string Code { get; set; }
        public string[] SubtenantCodes { get; set; }
    }
}

namespace TELTATRO.Common.Logging
{
    public interface IEventLogger { }
}

namespace TELTATRO.Data.Core.Dictionaries
{
    public static class DictionaryExtensions
    {
        public static string GetSafeStringValue(this IDictionary<string, object> dic, string key) =>
            dic.TryGetValue(key, out var value) && value != null ? Convert.ToString(value) : null;
    }
}

namespace TELTATRO.IdentityClient.Configuration
{
    public interface IAuthConfiguration
    {
        string IdentityApiUrl { get; }
        string Authority { get; }
        string ClientId { get; }
        string ClientSecret { get; }
        string Scope { get; }
    }

    public class AuthConfiguration : IAuthConfiguration
    {
        public string IdentityApiUrl { get; set; }
        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
    }
}

/*
 * ExtractProfileInfo looks up each claim type by scanning the claims and taking the first match.
 * It parses the address claim's JSON into a string dictionary so each address field can be read by
 * key, then fills an OpenIdProfileInfo with the results.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;

namespace TELTATRO.Identity.Core.Helpers
{
    /// <summary>
    /// Reads a user's profile from the OpenID Connect claims name, website, profile and address; an
    /// absent claim gives null.
    /// </summary>
    public static class OpenIdClaimHelpers
    {
        public static OpenIdProfileInfo ExtractProfileInfo(IEnumerable<Claim> claims)
        {
            // Each call enumerates claims again, and when a type repeats, the first claim of that
            // type wins.
            string ClaimValue(string type) => claims.FirstOrDefault(c => c.Type == type)?.Value;

            // The address claim is a JSON object with street_address, locality, region, postal_code
            // and country.
            string addressJson = ClaimValue("address");
            // A missing or empty address claim gives an empty dictionary, so every address part
            // comes back null. A JSON value that is not a string makes Deserialize throw.
            var address = string.IsNullOrEmpty(addressJson)
                ? new Dictionary<string, string>()
                : JsonSerializer.Deserialize<Dictionary<string, string>>(addressJson);
            // A key missing from the JSON gives null, so {"country":"PL"} leaves Region null.
            string AddressPart(string key) => address.TryGetValue(key, out var value) ? value : null;

            return new OpenIdProfileInfo
            {
                FullName = ClaimValue("name"),
                Website = ClaimValue("website"),
                Profile = ClaimValue("profile"),
                StreetAddress = AddressPart("street_address"),
                Locality = AddressPart("locality"),
                Region = AddressPart("region"),
                PostalCode = AddressPart("postal_code"),
                Country = AddressPart("country")
            };
        }
    }

    /// <summary>
    /// Any of its properties may be null when the matching claim or address key was absent.
    /// </summary>
    public class OpenIdProfileInfo
    {
        public string FullName { get; set; }
        public string Website { get; set; }
        public string Profile { get; set; }
        public string StreetAddress { get; set; }
        public string Locality { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }
}

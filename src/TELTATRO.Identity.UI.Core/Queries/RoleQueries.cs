/*
 * Reads roles and role memberships from an HTTP API through an injected HttpClient; the relative
 * paths resolve against that client's base address. Each method sends a GET with pageSize=99999 so
 * that one request returns every row. It reads the body as text and throws an Exception carrying
 * that text on a non-success status. Otherwise it parses the JSON object and converts a single
 * array property out of it.
 */
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.DataAccess.Queries;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Net.Http;
using System.Net.Http.Json;

namespace TELTATRO.Identity.UI.Core.Queries;

public class RoleQueries : IRoleQueries
{
    private readonly HttpClient _httpClient;

    public RoleQueries(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<string> GetUserRolesCSV(string id)
    {
        HttpResponseMessage responseMessage = await _httpClient.GetAsync($"users/{id}/Roles?pageSize=99999");
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        JToken? rolesObject = jsonObject["roles"];
        Dictionary<string, object>[]? dictionaryRoles = rolesObject?.ToObject<Dictionary<string, object>[]>();

        // A missing roles property gives a null array and the text NONE. An empty array gives an
        // empty string. Roles named Admin and Editor give "Admin, Editor".
        return dictionaryRoles == null ? "NONE" : string.Join(", ", dictionaryRoles.Select(x => Convert.ToString(x["name"])));
    }

    public async Task<Role[]> GetRoles()
    {
        HttpResponseMessage responseMessage = await _httpClient.GetAsync("roles?pageSize=99999");
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            // When the error body is blank, the message falls back to the reason phrase and the
            // base address, so the failing endpoint still shows in the exception.
            string exceptionMessage = string.IsNullOrWhiteSpace(contentResponse)
                ? $"{responseMessage.ReasonPhrase}  at api: {_httpClient.BaseAddress}"
                : contentResponse;
            throw new Exception(exceptionMessage);
        }

        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        JToken? rolesObject = jsonObject["roles"];
        Dictionary<string, object>[]? dictionaryRoles = rolesObject?.ToObject<Dictionary<string, object>[]>();

        // A response without a roles property yields an empty array rather than null.
        if (dictionaryRoles == null)
        {
            return Array.Empty<Role>();
        }

        // Each role dictionary is mapped to a Role from its id and name keys.
        return dictionaryRoles.Select(dic => new Role
        {
            Id = dic.GetSafeStringValue("id"),
            Name = dic.GetSafeStringValue("name")
        })
        .ToArray();
    }

    public async Task<UserIdentity[]> GetRoleUsers(string roleID, string? userNameAndEmailSearchText = null)
    {
        // Null search text becomes empty and the value is URI-escaped, so no filter sends
        // searchText= with nothing after it.
        HttpResponseMessage responseMessage = await _httpClient.GetAsync($"roles/{roleID}/users?searchText={Uri.EscapeDataString(userNameAndEmailSearchText ?? string.Empty)}&pageSize=99999");
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        JToken? usersObject = jsonObject["users"];
        // Unlike GetRoles, a missing users property returns null here rather than an empty array.
        return usersObject?.ToObject<UserIdentity[]>();
    }
}

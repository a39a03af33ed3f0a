/*
 * Client for a user API over an injected HttpClient, with relative paths resolved against its base
 * address. Most methods follow one pattern: send the request, read the body as a string, and throw
 * an Exception holding the body on a non-success status. Then they pick a JSON property and
 * convert it. List reads add pageSize=99999 to fetch every row in one call. The two batch lookups
 * POST a JSON body listing user ids and receive an object keyed by user id. GetUserTenantClaim and
 * TestIfUserIsLocked depart from this pattern, as noted on each.
 */
using System.Net.Http;

using TELTATRO.Data.Core;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.Identity.DataAccess.Model;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELTATRO.Identity.UI.Core.Queries;

using System.Net.Http.Json;
using System.Text;

public class UserQueries : DataAccess.Queries.IUserQueries
{
    private readonly HttpClient _client;

    public UserQueries(HttpClient httpClient)
    {
        _client = httpClient;
    }

    public async Task<UserRecord[]> GetUsers(string searchString = "")
    {
        // A null or empty searchString both become an empty searchText value; any other text is
        // URI-escaped.
        HttpResponseMessage responseMessage = await _client.GetAsync("users?searchText=" + Uri.EscapeDataString(searchString ?? string.Empty) + "&pageSize=99999");
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        JToken? usersObject = jsonObject["users"];
        Dictionary<string, object>[]? dictionaryUsers = usersObject?.ToObject<Dictionary<string, object>[]>();

        // A missing users property gives an empty array, not null.
        if (dictionaryUsers == null)
        {
            return Array.Empty<UserRecord>();
        }

        // Only the id and user name are filled; the other UserRecord fields keep their
        // defaults.
        return dictionaryUsers.Select(dic => new UserRecord
        {
            ID = dic.GetSafeStringValue("id"),
            UserName = dic.GetSafeStringValue("userName")
        })
        .ToArray();
    }

    public async Task<IDictionary<string, object>[]> GetUserListForTenant(string tenantCode)
    {
        // The response here is expected to be a top-level JSON array, not an object wrapping one.
        HttpResponseMessage responseMessage = await _client.GetAsync("tenantusers" + $"/{tenantCode}" + "?pageSize=99999");
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        JArray jsonObject = JsonConvert.DeserializeObject<JArray>(contentResponse);
        // Each user comes back as a raw dictionary with no fields mapped; a body of JSON null
        // passes through as a null result.
        Dictionary<string, object>[]? dictionaryUsers = jsonObject?.ToObject<Dictionary<string, object>[]>();

        return dictionaryUsers;
    }

    public async Task<Claim[]> GetUserClaims(string userID)
    {
        HttpResponseMessage responseMessage = await _client.GetAsync($"users/{userID}/claims?pageSize=99999");
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        JToken? claimsObject = jsonObject["claims"];
        // A missing claims property returns null; otherwise Json.NET fills each Claim by matching
        // JSON names to its properties.
        return claimsObject?.ToObject<Claim[]>();
    }

    public async Task<UserIdentity> GetUser(string userID)
    {
        HttpResponseMessage responseMessage = await _client.GetAsync($"users/{userID}");
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        // The whole response object is converted to UserIdentity, with no wrapping property.
        return jsonObject?.ToObject<UserIdentity>();
    }

    public async Task<Role[]> GetUserRoles(string userID)
    {
        HttpResponseMessage responseMessage = await _client.GetAsync($"users/{userID}/roles?pageSize=99999");
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        JToken? rolesObject = jsonObject["roles"];
        Dictionary<string, object>[]? dictionaryRoles = rolesObject?.ToObject<Dictionary<string, object>[]>();

        // A missing roles property yields an empty array; otherwise each entry is mapped from its
        // id and name keys.
        if (dictionaryRoles == null)
        {
            return Array.Empty<Role>();
        }

        return
            dictionaryRoles.Select(dic => new Role
            {
                Id = dic.GetSafeStringValue("id"),
                Name = dic.GetSafeStringValue("name")
            })
            .ToArray();
    }

    public async Task<IDictionary<string, Role[]>> GetRolesByUsers(string[] userIDs)
    {
        // The anonymous object serializes to a Users array, so ids a and b send
        // {"Users":["a","b"]}.
        var body = new
        {
            Users = userIDs
        };
        using StringContent content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

        HttpResponseMessage responseMessage = await _client.PostAsync("users/roles-for-users", content);
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        // The response maps each user id to an array of role dictionaries, so
        // {"u1":[{"id":"r1","name":"Admin"}]} becomes u1 mapped to one Role with Id r1 and Name
        // Admin.
        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        Dictionary<string, Dictionary<string, object>[]>? dictionaryRoles =
            jsonObject.ToObject<Dictionary<string, Dictionary<string, object>[]>>();

        return dictionaryRoles.ToDictionary(q => q.Key,
            q => q.Value.Select(dic => new Role
            {
                Id = dic.GetSafeStringValue("id"),
                Name = dic.GetSafeStringValue("name")
            })
            .ToArray());
    }

    public async Task<IDictionary<string, bool>> GetIsLockedStateByUsers(string[] userIDs)
    {
        var body = new
        {
            Users = userIDs
        };
        using StringContent content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

        HttpResponseMessage responseMessage = await _client.PostAsync("users/is-locked-for-users", content);
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        // The response object maps each user id to its locked flag.
        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(contentResponse);
        return
            jsonObject.ToObject<Dictionary<string, bool>>();
    }

    /// <summary>
    /// Returns the raw claims body text unparsed, requested without pageSize. On a failed status it
    /// returns false with the error body, or with the reason phrase when the body is empty.
    /// Exceptions raised inside are caught and returned as false with their message instead of
    /// being thrown.
    /// </summary>
    public async Task<(bool foundUser, string tenantCode)> GetUserTenantClaim(string userID)
    {
        try
        {
            HttpResponseMessage responseMessage = await _client.GetAsync($"users/{userID}/claims");
            if (!responseMessage.IsSuccessStatusCode)
            {
                string responseContent = await responseMessage.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(responseContent)) return (false, responseContent);
                return (false, responseMessage.ReasonPhrase);
            }

            return (true, await responseMessage.Content.ReadAsStringAsync());
        }
        catch (Exception ex)
        {
            return (false, ex.Message);
        }
    }

    public async Task<bool> TestIfUserIsLocked(string userID)
    {
        // Unlike the other calls, the status code is not inspected here. The body is parsed
        // directly, and its isLocked property is read through dynamic access and cast to bool.
        HttpResponseMessage response = await _client.GetAsync($"users/{userID}/is-locked");
        string responseContent = await response.Content.ReadAsStringAsync();
        dynamic json = JObject.Parse(responseContent);

        return (bool)json.isLocked;
    }
}

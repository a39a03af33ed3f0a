using System.Net;
using System.Text;

using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Model;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELTATRO.Identity.UI.Core.Commands;

/// <summary>
/// Writes users, roles, claims and passwords through the identity API; relative paths resolve
/// against the HttpClient's base address.
/// </summary>
public class UserCommands : IUserCommands
{
    private readonly HttpClient _client;

    public UserCommands(HttpClient httpClient)
    {
        _client = httpClient;
    }

    public async Task<(bool result, string errorMsg)> AddUserRole(string userID, string roleID) =>
        await ToResult(await _client.PostAsync($"users/{userID}/roles", ToJsonContent(new { roleId = roleID })));

    public async Task<(bool result, string errorMsg)> RemoveUserRole(string userID, string roleID) =>
        await ToResult(await _client.DeleteAsync($"users/{userID}/roles/{roleID}"));

    public async Task<(bool result, string errorMsg)> AddUserTenantClaim(string userID, string tenantCode) =>
        await ToResult(await _client.PostAsync($"users/{userID}/claims", ToJsonContent(new { claimType = "tenant_code", claimValue = tenantCode })));

    /// <summary>
    /// A refused password answers 400 with {"errors": [...]}, returned as the list; any other
    /// failure throws with the body as the message. An empty list means the password was set.
    /// </summary>
    public async Task<ICollection<string>> ChangePassword(string userID, string newPassword)
    {
        HttpResponseMessage responseMessage = await _client.PostAsync($"users/{userID}/change-password", ToJsonContent(new { password = newPassword }));
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (responseMessage.IsSuccessStatusCode)
        {
            return new List<string>();
        }

        if (responseMessage.StatusCode != HttpStatusCode.BadRequest)
        {
            throw new Exception($"{contentResponse}");
        }

        return JObject.Parse(contentResponse)["errors"].ToObject<List<string>>();
    }

    public async Task<bool> RemoveUserFromTenant(string userID, string tenantCode)
    {
        HttpResponseMessage responseMessage = await _client.DeleteAsync($"users/{userID}/claims?claimType=tenant_code&claimValue={Uri.EscapeDataString(tenantCode)}");
        return responseMessage.IsSuccessStatusCode;
    }

    /// <summary>
    /// The new user's id comes back in the record; an InvalidPassword refusal gives (false, null) and
    /// every other failure throws.
    /// </summary>
    public async Task<(bool result, UserRecord user)> AddNewUser(UserRecord user)
    {
        HttpResponseMessage responseMessage = await _client.PostAsync("users", ToJsonContent(new
        {
            userName = user.UserName,
            email = user.Email,
            phoneNumber = user.PhoneNumber,
            firstName = user.FirstName,
            lastName = user.LastName
        }));
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            if (contentResponse.Contains("InvalidPassword")) return (false, null);
            throw new Exception($"{contentResponse}");
        }

        user.ID = (string)JObject.Parse(contentResponse)["id"];
        return (true, user);
    }

    /// <summary>
    /// On success the message is the new user's id; on failure it is the API's message for the user.
    /// </summary>
    public async Task<(bool result, string errorMsg)> SignUpAsync(SignUpCommand command)
    {
        HttpResponseMessage responseMessage = await _client.PostAsync("users/sign-up", ToJsonContent(command));
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            return (false, contentResponse);
        }

        return (true, (string)JObject.Parse(contentResponse)["id"]);
    }

    public async Task<Claim[]> UpdateUserProfileAsync(string userID, UserProfileModel profile)
    {
        string contentResponse = await ReadSuccessContent(await _client.PutAsync($"users/{userID}/profile", ToJsonContent(profile)));
        return JObject.Parse(contentResponse)["claims"]?.ToObject<Claim[]>();
    }

    public async Task SetEmailAsync(string userID, string email) =>
        await ReadSuccessContent(await _client.PutAsync($"users/{userID}/email", ToJsonContent(new { email })));

    public async Task SetPhoneNumberAsync(string userID, string phoneNumber) =>
        await ReadSuccessContent(await _client.PutAsync($"users/{userID}/phone-number", ToJsonContent(new { phoneNumber })));

    public async Task UnlockUser(string userID) =>
        await ReadSuccessContent(await _client.PostAsync($"users/{userID}/unlock", null));

    /// <summary>
    /// Fields left null are not changed by the API.
    /// </summary>
    public async Task UpdateUser(UserRecord userRecord) =>
        await ReadSuccessContent(await _client.PutAsync($"users/{userRecord.ID}", ToJsonContent(userRecord)));

    private static StringContent ToJsonContent(object body) =>
        new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

    private static async Task<(bool result, string errorMsg)> ToResult(HttpResponseMessage responseMessage) =>
        responseMessage.IsSuccessStatusCode
            ? (true, string.Empty)
            : (false, await responseMessage.Content.ReadAsStringAsync());

    /// <summary>
    /// On a failed status the response body becomes the exception message, as in the queries.
    /// </summary>
    private static async Task<string> ReadSuccessContent(HttpResponseMessage responseMessage)
    {
        string contentResponse = await responseMessage.Content.ReadAsStringAsync();

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new Exception($"{contentResponse}");
        }

        return contentResponse;
    }
}

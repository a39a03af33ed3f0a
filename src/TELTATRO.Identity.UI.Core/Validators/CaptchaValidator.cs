/*
 * Verifies a captcha token by posting it, with the secret key and the caller's remote IP, to a
 * configured verify URL. It throws when the service does not report success. CaptchaValidator
 * takes a fresh HttpClient from the factory for each check. It reads the client IP from the
 * current HTTP context, so Check must run inside a request.
 */
using System.Net.Http.Json;

using Microsoft.AspNetCore.Http;

using Newtonsoft.Json.Linq;

namespace TELTATRO.Identity.UI.Core.Validators;

/// <summary>
/// Settings for the captcha service. Only the secret key and verify URL are read in this file.
/// </summary>
public class GoogleCaptchaConfiguration
{
    public string CaptchaSecretKey { get; set; }
    public string CaptchaSiteKey { get; set; }
    public string CaptchaVerifyUrl { get; set; }
}

public class CaptchaValidator : ICaptchaValidator
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly GoogleCaptchaConfiguration _captchaConfiguration;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public CaptchaValidator
    (
        IHttpClientFactory httpClientFactory,
        GoogleCaptchaConfiguration captchaConfiguration,
        IHttpContextAccessor httpContextAccessor
    )
    {
        _httpClientFactory = httpClientFactory;
        _captchaConfiguration = captchaConfiguration;
        _httpContextAccessor = httpContextAccessor;
    }

    public async Task Check(string token)
    {
        using HttpClient client = _httpClientFactory.CreateClient();

        // The form fields secret, response and remoteip are sent URL-encoded.
        FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
        {
            new KeyValuePair<string,string>("secret", _captchaConfiguration.CaptchaSecretKey),
            new KeyValuePair<string,string>("response", token),
            new KeyValuePair<string,string>("remoteip", _httpContextAccessor.HttpContext.Connection.RemoteIpAddress.ToString()),
        }
        );
        HttpResponseMessage res = await client.PostAsync(_captchaConfiguration.CaptchaVerifyUrl, content);
        JObject? resJson = JObject.Parse(await res.Content.ReadAsStringAsync());
        // ToString renders a JSON true as "True", so only a boolean true counts as success. Any
        // other value throws with the error-codes entries joined by commas.
        bool succeed = resJson["success"].ToString() == "True";
        if (!succeed)
        {
            throw new
                InvalidOperationException("Captcha validation failed : " +
                                          string.Join(",", resJson["error-codes"].AsEnumerable()));
        }
    }
}

/*
 * Renders the end-user profile component with bUnit over a fake API that stores user u1 with name,
 * website and address claims. The tests check loading, saving and the verification email. Loaded
 * waits until the username input shows the stored value, because loading finishes asynchronously,
 * and only then do tests interact. Saving is checked through the recorded API calls and the
 * navigation history, and the email test reads the SentEmails sink.
 */
using Bunit;
using Bunit.TestDoubles;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using TELTATRO.Identity.UI.Components.EndUser;

namespace Security.Tests;

public class UserProfileTests
{
    /// <summary>
    /// confirmed sets emailConfirmed; the address claim's value is itself a JSON string whose
    /// locality and country fill separate inputs.
    /// </summary>
    private static Api Stored(bool confirmed = true) => new Api()
        .On("GET /api/users/u1", $$"""{"id":"u1","userName":"ann","email":"ann@example.com","emailConfirmed":{{(confirmed ? "true" : "false")}},"phoneNumber":"555-1234"}""")
        .On("GET /api/users/u1/claims", """
            {"claims":[{"claimId":1,"userId":"u1","claimType":"name","claimValue":"Ann Lee"},
              {"claimId":2,"userId":"u1","claimType":"website","claimValue":"https://ann.example.com"},
              {"claimId":3,"userId":"u1","claimType":"address","claimValue":"{\"locality\":\"Oslo\",\"country\":\"NO\"}"}]}
            """);

    private static IRenderedComponent<UserProfileComponent> Loaded(BunitContext ctx)
    {
        var cut = ctx.Render<UserProfileComponent>(p => p.Add(x => x.RedirectUrl, "/home")
            .Add(x => x.ConfirmationEmailTitle, "Confirm").Add(x => x.ConfirmationEmailBody, "<a>link</a>"));
        // Retries until the load finishes, so later Find calls see the stored data.
        cut.WaitForAssertion(() => Assert.Equal("ann", cut.Find("#username").GetAttribute("value")));
        return cut;
    }

    [Fact]
    public void LoadsFromTheUserAndItsClaims()
    {
        var cut = Loaded(Host.Ui(Stored()));

        string[] ids = ["email", "phone", "name", "website", "locality", "country", "region"];
        // The address has no region, so that input has no value attribute and GetAttribute returns
        // null.
        Assert.Equal(["ann@example.com", "555-1234", "Ann Lee", "https://ann.example.com", "Oslo", "NO", null],
            ids.Select(id => cut.Find("#" + id).GetAttribute("value")));
        Assert.Equal("User Profile", cut.Find("h4").TextContent);
        Assert.Equal("City", cut.Find("label[for=locality]").TextContent);
        Assert.False(cut.Find("button[type=submit]").HasAttribute("disabled"));
        // A confirmed address renders no link-style button; the unconfirmed case renders one to
        // send verification.
        Assert.Empty(cut.FindAll("button.btn-link"));
    }

    [Theory]
    [InlineData("new@example.com", "555-1234")]
    [InlineData("ann@example.com", "555-9999")]
    public async Task SaveSendsEmailAndPhoneOnlyWhenChangedAndAlwaysTheProfile(string email, string phone)
    {
        // Answers the three save endpoints; the profile answer carries an empty claims list.
        var api = Stored().On("PUT /api/users/u1/email", "").On("PUT /api/users/u1/phone-number", "").On("PUT /api/users/u1/profile", """{"claims":[]}""");
        var ctx = Host.Ui(api);
        var cut = Loaded(ctx);
        cut.Find("#email").Change(email);
        cut.Find("#phone").Change(phone);
        cut.Find("#name").Change("Ann Berg");
        await cut.Find("form").SubmitAsync();

        // Each case changes exactly one of email and phone; only the changed field gets an update
        // call, compared against the stored values.
        Assert.Equal(email == "ann@example.com" ? [] : [$$"""{"email":"{{email}}"}"""], api.To("PUT /api/users/u1/email").Select(c => c.Body));
        Assert.Equal(phone == "555-1234" ? [] : [$$"""{"phoneNumber":"{{phone}}"}"""], api.To("PUT /api/users/u1/phone-number").Select(c => c.Body));
        var profile = JObject.Parse(api.Body("PUT /api/users/u1/profile"));
        // The profile body always goes out, in PascalCase, and carries the edited name, the
        // address locality kept from load, and the current email.
        Assert.Equal(("Ann Berg", "Oslo", email), ((string)profile["Name"], (string)profile["Locality"], (string)profile["Email"]));
        var navigation = ctx.Services.GetRequiredService<BunitNavigationManager>().History.Single();
        // Saving navigates exactly once to RedirectUrl without forcing a full page load.
        Assert.Equal(("/home", false), (navigation.Uri, navigation.Options.ForceLoad));
    }

    [Fact]
    public void VerificationEmailIsSentOnceForAnUnconfirmedAddress()
    {
        var emails = new SentEmails();
        var cut = Loaded(Host.Ui(Stored(confirmed: false), emails: emails));
        cut.Find("button.btn-link").Click();

        // One email goes to the stored address, using the title and body parameters given to the
        // component as its subject and content.
        Assert.Equal([("ann@example.com", "Confirm", "<a>link</a>")], emails.Sent);
        Assert.Equal("Verification email sent", cut.Find(".text-success").TextContent);
        // The link is disabled after sending, so it cannot be clicked to send again.
        Assert.True(cut.Find("button.btn-link").HasAttribute("disabled"));
    }
}

/*
 * Drives SignupComponent through bUnit with tenant T1, role r1 and, by default, phone mode with
 * the full name filled in. Submit types the password, arranges for the runCaptcha JS call to
 * resolve to tok only after the clicks are issued, and waits for every click. The tests then check
 * the captcha post, the sign-up request, the navigation to SignUpCompleted and, when an email is
 * given, the confirmation saga in the outbox folder.
 */
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using TELTATRO.Identity.UI.Components.EndUser;

namespace Security.Tests;

public class SignUpTests
{
    /// <summary>
    /// A captcha answer refusing the token, used to show that a refusal stops the sign-up before
    /// anything is posted.
    /// </summary>
    private const string Refused = """{"success":false,"error-codes":["invalid-input-response"]}""";

    /// <summary>
    /// mode sets DefaultEmailOrPhone, and the name field is filled only when askForName is true.
    /// </summary>
    private static (BunitContext, IRenderedComponent<SignupComponent>) Render(Api api, string outbox = null, string mode = "Phone", bool askForName = true)
    {
        var ctx = Host.Ui(api, outbox);
        var cut = ctx.Render<SignupComponent>(p => p.Add(x => x.TenantCode, "T1").Add(x => x.AskForName, askForName)
            .Add(x => x.DefaultEmailOrPhone, mode).Add(x => x.NewUserInitialSetOfRoleIDs, new[] { "r1" }));
        if (askForName) cut.Find("#fullname").Change("Ann Lee");
        return (ctx, cut);
    }

    private static async Task Submit(BunitContext ctx, IRenderedComponent<SignupComponent> cut, string password = "Abcdefg1", int clicks = 1)
    {
        // The password input's ID begins with password_, so it is matched by prefix.
        await cut.Find("input[id^=password_]").InputAsync(new ChangeEventArgs { Value = password });
        // The JS call is set up before clicking so that the component's runCaptcha call waits on
        // it until SetResult.
        var captcha = ctx.JSInterop.Setup<string>("runCaptcha", "submit");
        // Every click lands while the first one still awaits the captcha.
        var submits = Enumerable.Range(0, clicks).Select(_ => cut.Find("#submit-button").ClickAsync(new())).ToArray();
        // The captcha is released only after every click has been issued, so repeated submits must
        // still produce a single sign-up.
        captcha.SetResult("tok");
        await Task.WhenAll(submits);
    }

    /// <summary>
    /// Rows cover phone only, phone with an email added, no name asked, and three rapid clicks.
    /// Each must post exactly one sign-up.
    /// </summary>
    [Theory]
    [InlineData(null, true, 1)]
    [InlineData("ann@example.com", true, 1)]
    [InlineData(null, false, 1)]
    [InlineData(null, true, 3)]
    public async Task ByPhoneReachesSignUpCompletedAndWritesTheConfirmationSagaWhenAnEmailIsGiven(string email, bool askForName, int clicks)
    {
        var api = new Api().On("POST /recaptcha/api/siteverify", """{"success":true}""").On("POST /api/users/sign-up", """{"id":"u9"}""");
        var outbox = Host.NewFolder();
        var (ctx, cut) = Render(api, outbox, email == null ? "Phone" : "Email", askForName);
        if (email != null)
        {
            cut.Find("#Email").Change(email);
            // The link button below the text box is clicked so that the phone becomes the username
            // while the typed email is kept.
            cut.Find("button.b3-link-button-under-textbox").Click();
        }
        cut.Find("#Phone").Change("5551234567");
        await Submit(ctx, cut, clicks: clicks);

        Assert.Equal("secret=secret&response=tok&remoteip=127.0.0.1", api.Body("POST /recaptcha/api/siteverify"));
        var signUp = api.To("POST /api/users/sign-up").Single();
        Assert.Equal("Bearer t1", signUp.Auth);
        var command = JObject.Parse(signUp.Body);
        // The username is the phone in every row, and the first and last names are null when no
        // name is asked.
        Assert.Equal(("5551234567", askForName ? "Ann" : null, askForName ? "Lee" : null, "T1", "r1"), ((string)command["Username"], (string)command["FirstName"],
            (string)command["LastName"], (string)command["TenantCode"], (string)command["Roles"]![0]));
        var navigation = ctx.Services.GetRequiredService<BunitNavigationManager>().History.Single();
        // The completion page gets the email when one was given and the phone otherwise, escaped,
        // with a forced full load.
        Assert.Equal("SignUpCompleted?username=" + Uri.EscapeDataString(email ?? "5551234567"), navigation.Uri);
        Assert.True(navigation.Options.ForceLoad);
        // The outbox folder may not exist when nothing was written to it.
        var sagas = Directory.Exists(outbox) ? Directory.GetFiles(outbox) : [];
        // A confirmation saga is written only when an email exists, and it carries the ID u9 from
        // the sign-up answer.
        Assert.Equal(email == null ? 0 : 1, sagas.Length);
        if (email == null) return;
        Assert.Equal("u9", (string)JObject.Parse(File.ReadAllText(sagas[0]))["Tasks"]![0]!["TemplateParameters"]!["UserID"]);
        Directory.Delete(outbox, true);
    }

    [Fact]
    public async Task ByEmailStopsAtTheLicenceRefusalOfTheEmailCheck()
    {
        // Only the captcha is answered, so the email check refuses. The component shows its
        // generic message and marks the email invalid, and no sign-up or navigation follows.
        var api = new Api().On("POST /recaptcha/api/siteverify", """{"success":true}""");
        var (ctx, cut) = Render(api, mode: "Email");
        cut.Find("#Email").Change("ann@example.com");
        await Submit(ctx, cut);

        Assert.Contains("Could not validate sign up.", cut.Find(".b3-alert-area").TextContent);
        Assert.Contains("Enter a valid Email", cut.Markup);
        Assert.Empty(api.To("POST /api/users/sign-up"));
        Assert.Empty(ctx.Services.GetRequiredService<BunitNavigationManager>().History);
    }

    /// <summary>
    /// A captcha refusal shows its error codes and sends no sign-up. A 400 sign-up answer is shown
    /// with its newline turned into &lt;br /&gt; and the markup in it escaped.
    /// </summary>
    [Theory]
    [InlineData(Refused, 200, "", "Captcha validation failed : invalid-input-response", 0)]
    [InlineData("""{"success":true}""", 400, "The user name is already taken.\n<b>", "The user name is already taken.<br />&lt;b&gt;", 1)]
    public async Task RefusalsAreShownAndStopTheSignUp(string captcha, int status, string answer, string shown, int signUps)
    {
        var api = new Api().On("POST /recaptcha/api/siteverify", captcha).On("POST /api/users/sign-up", answer, status);
        var (ctx, cut) = Render(api);
        cut.Find("#Phone").Change("5551234567");
        await Submit(ctx, cut);

        // Line endings in the markup are normalised so that the expected text matches on any
        // platform.
        Assert.Contains(shown, cut.Markup.Replace(Environment.NewLine, "\n"));
        Assert.Equal(signUps, api.To("POST /api/users/sign-up").Count());
        Assert.Empty(ctx.Services.GetRequiredService<BunitNavigationManager>().History);
    }

    [Fact]
    public void SignUpCompletedShowsTheAddressAsText()
    {
        using var ctx = new BunitContext();
        var cut = ctx.Render<SignUpCompletedComponent>(p => p.Add(x => x.Email, "<b>ann</b>@example.com"));

        // The address is rendered as text: its tags appear escaped and no b element is created.
        Assert.Equal("<b>ann</b>@example.com", cut.Find("span").TextContent);
        Assert.Empty(cut.FindAll("b"));
        Assert.Contains("Account confirmation message was sent to", cut.Markup);
    }

    [Fact]
    public void SignInRedirectsToTheLoginPageWithTheReturnAddress()
    {
        using var ctx = Host.Ui(new Api());
        // Rendering LoginComponent on its own navigates, with a forced load, to Login with the
        // redirect address escaped.
        ctx.Render<LoginComponent>(p => p.Add(x => x.RedirectURL, "/profile"));

        var navigation = ctx.Services.GetRequiredService<BunitNavigationManager>().History.Single();
        Assert.Equal(("Login?redirectUri=%2Fprofile", true), (navigation.Uri, navigation.Options.ForceLoad));
    }
}

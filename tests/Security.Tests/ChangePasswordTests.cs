/*
 * Checks ChangePasswordComponent end to end. Submit renders it with redirect /home, enters the
 * same password in both fields and clicks submit. The tests then inspect the listed errors, the
 * toast, the request sent and the navigation history. A local rule failure must stop the request,
 * while an API refusal is listed after the request has been made.
 */
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.Identity.UI.Components.EndUser;

namespace Security.Tests;

public class ChangePasswordTests
{
    /// <summary>
    /// The context is returned along with the component so callers can read the navigation history
    /// from its services.
    /// </summary>
    private static async Task<(BunitContext, IRenderedComponent<ChangePasswordComponent>)> Submit(Api api, string password)
    {
        var ctx = Host.Ui(api);
        var cut = ctx.Render<ChangePasswordComponent>(p => p.Add(x => x.RedirectUrl, "/home"));
        await cut.Find("#txtPassword").InputAsync(new ChangeEventArgs { Value = password });
        cut.Find("#txtConfirmPassword").Change(password);
        cut.Find("#submit-button").Click();
        return (ctx, cut);
    }

    /// <summary>
    /// Abcdefg1 passes the local rules, so one request is sent and the error from the 400 body is
    /// listed. abcdefgh fails the local digit rule, so nothing is sent and the local message is
    /// listed.
    /// </summary>
    [Theory]
    [InlineData("Abcdefg1", "Passwords must have at least one lowercase ('a'-'z').", 1)]
    [InlineData("abcdefgh", "Passowrd must contain numbers", 0)]
    public async Task ErrorsOfTheRulesAndOfTheApiAreListed(string password, string error, int requests)
    {
        var api = new Api().On("POST /api/users/u1/change-password", $$"""{"errors":["{{error}}"]}""", 400);
        var (ctx, cut) = await Submit(api, password);

        cut.WaitForAssertion(() => Assert.Contains(error, cut.FindAll(".b3-alert-danger").Select(e => e.TextContent)));
        Assert.Equal(requests, api.To("POST /api/users/u1/change-password").Count());
        Assert.Empty(cut.FindAll(".e-toast"));
        Assert.Empty(ctx.Services.GetRequiredService<BunitNavigationManager>().History);
    }

    [Theory]
    [InlineData(200, "Success!", "Password has changed successfully")]
    [InlineData(404, "Warning!", "Password change failed")]
    public async Task OutcomeIsToastedAndSuccessRedirects(int status, string title, string content)
    {
        var api = new Api().On("POST /api/users/u1/change-password", status == 200 ? "" : "User not found.", status);
        var (ctx, cut) = await Submit(api, "Abcdefg1");

        cut.WaitForAssertion(() => Assert.Equal(title, cut.Find(".e-toast-title").TextContent));
        Assert.Equal(content, cut.Find(".e-toast-content").TextContent);
        // The request must carry the password alone as JSON, together with the bearer token t1.
        Assert.Equal(("""{"password":"Abcdefg1"}""", "Bearer t1"), (api.Body("POST /api/users/u1/change-password"), api.To("POST /api/users/u1/change-password").Single().Auth));
        var history = ctx.Services.GetRequiredService<BunitNavigationManager>().History;
        // After success the redirect is awaited for up to five seconds and must force a full load
        // of /home; a failure must navigate nowhere.
        if (status == 200)
            cut.WaitForAssertion(() => Assert.Equal(("/home", true), (history.Single().Uri, history.Single().Options.ForceLoad)), TimeSpan.FromSeconds(5));
        else
            Assert.Empty(history);
    }
}

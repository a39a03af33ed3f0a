/*
 * Drives the admin dialogs through bUnit against a scripted Api and checks what each one sends,
 * how it closes and what it hands to its Closed or Confirmed callback. Each test renders one
 * component, opens it with ShowDialog, acts on its markup, then asserts on the recorded requests,
 * the callback list and whether an .e-dialog element is left. PasswordGenerator is tested on its
 * own at the end.
 */
using Bunit;
using Newtonsoft.Json.Linq;
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.UI.Components.Admin;
using TELTATRO.Identity.UI.Components.Shared;

namespace Security.Tests;

public class AdminDialogTests
{
    /// <summary>
    /// Returns a new record on every call, so each test keeps one in a local and passes that same
    /// instance both to the dialog and to its assertions.
    /// </summary>
    private static UserRecord Ann() => new() { ID = "u1", UserName = "ann", Email = "ann@example.com", FirstName = "Ann", LastName = "Lee" };

    [Fact]
    public async Task EditUserSavesTheRecordOrCancels()
    {
        var api = new Api().On("PUT /api/users/u1", "");
        var closed = new List<(DialogResult, UserRecord)>();
        // Each Closed invocation is appended, so the order in closed is the order in which the
        // dialog closed.
        var cut = Host.Ui(api).Render<EditUserDialog>(p => p.Add(x => x.Closed, r => closed.Add(r)));
        var ann = Ann();

        // First pass: saving after FirstName is changed to Bea must send a PUT whose body keeps ID
        // and LastName and carries the edited name, and the dialog must then be gone.
        await cut.InvokeAsync(() => cut.Instance.ShowDialog(ann));
        cut.Find("#firstName").Change("Bea");
        await cut.Find("form").SubmitAsync();
        var sent = JObject.Parse(api.Body("PUT /api/users/u1"));
        Assert.Equal(("u1", "Bea", "Lee"), ((string)sent["ID"], (string)sent["FirstName"], (string)sent["LastName"]));
        Assert.Empty(cut.FindAll(".e-dialog"));

        // Second pass reopens the same record and cancels. That adds a Cancelled entry but sends
        // no second PUT, so the request count stays at one.
        await cut.InvokeAsync(() => cut.Instance.ShowDialog(ann));
        cut.Find("button.btn-secondary").Click();
        Assert.Equal([(DialogResult.Success, ann), (DialogResult.Cancelled, ann)], closed);
        Assert.Single(api.To("PUT /api/users/u1"));
        Assert.Empty(cut.FindAll(".e-dialog"));
    }

    /// <summary>
    /// 200 closes with Success and no errors, and 400 closes with Failure and the body's errors
    /// array. 404 leaves the dialog open and shows the body in .alert-danger; a null result marks
    /// that row.
    /// </summary>
    [Theory]
    [InlineData(200, "", DialogResult.Success)]
    [InlineData(400, """{"errors":["Too short"]}""", DialogResult.Failure)]
    [InlineData(404, "User not found.", null)]
    public async Task SetPasswordClosesWithTheOutcomeOrShowsTheException(int status, string answer, DialogResult? result)
    {
        var api = new Api().On("POST /api/users/u1/change-password", answer, status);
        var closed = new List<(DialogResult Result, UserRecord, IEnumerable<string> Errors)>();
        var ann = Ann();
        var cut = Host.Ui(api).Render<SetPasswordDialog>(p => p.Add(x => x.UserRecord, ann).Add(x => x.Closed, r => closed.Add(r)));
        await cut.InvokeAsync(cut.Instance.ShowDialog);
        // A render is forced after opening so the header markup exists before it is queried.
        cut.Render(_ => { });
        Assert.Contains("Set password for ann@example.com", cut.Find(".e-dlg-header").TextContent);

        cut.Find("#newPassword").Change("Abcdefg1");
        await cut.Find("#submitButton").ClickAsync(new());

        Assert.Equal("""{"password":"Abcdefg1"}""", api.Body("POST /api/users/u1/change-password"));
        if (result == null)
        {
            Assert.Empty(closed);
            Assert.Equal("User not found.", cut.Find(".alert-danger").TextContent);
            Assert.Single(cut.FindAll(".e-dialog"));
            return;
        }
        Assert.Equal((result.Value, ann), (closed.Single().Result, closed.Single().Item2));
        Assert.Equal(status == 400 ? ["Too short"] : [], closed.Single().Errors);
        Assert.Empty(cut.FindAll(".e-dialog"));
        // Only a successful change clears NewPassword; after a failure the typed value stays in
        // the component.
        Assert.Equal(status == 200 ? "" : "Abcdefg1", cut.Instance.NewPassword);
    }

    [Fact]
    public async Task DeleteConfirmationHandsTrueOnlyForYes()
    {
        var confirmed = new List<bool>();
        using var ctx = new BunitContext();
        var cut = ctx.Render<DeleteConfirmationDialog>(p => p.Add(x => x.RecordFriendlyIDFunc, () => "ann").Add(x => x.Confirmed, b => confirmed.Add(b)));

        // The first selector is the non-primary button and the second the primary one. Both must
        // close the dialog, but confirmed ends as [true], so the other button hands nothing at
        // all, not false.
        foreach (var button in new[] { "button.e-btn:not(.e-primary)", "button.e-primary" })
        {
            await cut.InvokeAsync(cut.Instance.ShowDialog);
            cut.Render(_ => { });
            Assert.Contains("permanently delete 'ann'", cut.Find(".e-dlg-content").TextContent);
            cut.Find(button).Click();
            Assert.Empty(cut.FindAll(".e-dialog"));
        }
        Assert.Equal([true], confirmed);
    }

    [Fact]
    public void PasswordEntryGeneratesTwentyCharactersOrTakesTheTypedPassword()
    {
        var passwords = new List<string>();
        using var ctx = new BunitContext();
        var cut = ctx.Render<PasswordEntry>(p => p.Add(x => x.NewPasswordChanged, v => passwords.Add(v)));

        // Generate fills the input and reports the same value through NewPasswordChanged. Typing
        // then reports the typed text, so passwords holds the two values in that order.
        cut.Find("#generatePassword").Click();
        Assert.Equal(passwords.Single(), cut.Find("#newPassword").GetAttribute("value"));
        cut.Find("#newPassword").Change("typed");

        Assert.Equal(20, passwords[0].Length);
        // The generated password must be 20 characters long and leave out 'l', 'I' and whitespace.
        Assert.DoesNotContain(passwords[0], c => c is 'l' or 'I' || char.IsWhiteSpace(c));
        Assert.Equal("typed", passwords[1]);
        Assert.Equal("typed", cut.Instance.NewPassword);
    }

    [Fact]
    public void PasswordGeneratorHonoursTheLengthAndFallsBackToTwenty()
    {
        var generator = new PasswordGenerator();
        // A length of 7 is honoured, while 0 and -3 both fall back to 20. Two calls with the same
        // length must give different passwords.
        Assert.Equal((7, 20, 20), (generator.WithLength(7).Length, generator.WithLength(0).Length, generator.WithLength(-3).Length));
        Assert.NotEqual(generator.WithLength(20), generator.WithLength(20));
    }
}

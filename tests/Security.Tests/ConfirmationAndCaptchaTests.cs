/*
 * Tests two sign-up helpers outside any component: the captcha validator resolved from
 * Host.Services, and DefaultConfirmationEmailSender writing through a FileSagaPublisherFactory
 * into a fresh folder. The captcha test checks the form body posted and the exception raised on
 * refusal. The email test reads back the single saga file and checks its two tasks field by field.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.UI.Core.Commands;
using TELTATRO.Identity.UI.Core.Validators;
using TELTATRO.Messaging.Core.ServiceBus;

namespace Security.Tests;

public class ConfirmationAndCaptchaTests
{
    [Fact]
    public async Task CaptchaPassesOnSuccessAndThrowsTheErrorCodesOtherwise()
    {
        var api = new Api().On("POST /recaptcha/api/siteverify", """{"success":true}""");
        var captcha = Host.Services(api).GetRequiredService<ICaptchaValidator>();

        // A success answer just completes. The posted form carries the secret, the token and the
        // remote IP 127.0.0.1.
        await captcha.Check("tok");
        Assert.Equal("secret=secret&response=tok&remoteip=127.0.0.1", api.Body("POST /recaptcha/api/siteverify"));
        // Registering the route again must replace the answer, so the second Check sees the
        // refusal.
        api.On("POST /recaptcha/api/siteverify", """{"success":false,"error-codes":["invalid-input-secret","timeout-or-duplicate"]}""");
        var refusal = await Assert.ThrowsAsync<InvalidOperationException>(() => captcha.Check("tok"));
        // The message is a fixed prefix followed by the error codes joined with commas.
        Assert.Equal("Captcha validation failed : invalid-input-secret,timeout-or-duplicate", refusal.Message);
    }

    [Fact]
    public async Task ConfirmationEmailIsASagaFileOfADocumentAndAnEmailTask()
    {
        var outbox = Host.NewFolder();
        var user = new SignUpModel("T1") { Name = "Ann Lee", Email = "ann@example.com" };
        // The saga file is expected to be named with the confirmations prefix passed here,
        // followed by an underscore.
        await new DefaultConfirmationEmailSender(new FileSagaPublisherFactory(outbox, "confirmations")).Send(user, "u9", "Support", "support@example.com");

        var file = Assert.Single(Directory.GetFiles(outbox, "confirmations_*.json"));
        var saga = JObject.Parse(File.ReadAllText(file));
        // The folder is deleted before the assertions so that a failing assertion does not leave
        // it behind.
        Directory.Delete(outbox, true);
        Assert.Equal(("T1", 0), ((string)saga["TenantCode"], (int)saga["NextTaskIndex"]));
        // The first task builds the ConfirmationEmail document. Its parameters split Name at the
        // space into FirstName Ann and LastName Lee, and carry the user ID u9 passed to Send.
        var document = saga["Tasks"]![0]!;
        Assert.Equal(("BuildDocument", "ConfirmationEmail", "CGP"), ((string)document["TaskType"], (string)document["TemplateName"], (string)document["DocumentGroup"]));
        Assert.Equal(new Dictionary<string, string> { ["UserID"] = "u9", ["Name"] = "Ann Lee", ["FirstName"] = "Ann", ["LastName"] = "Lee", ["Email"] = "ann@example.com", ["TenantCode"] = "T1" },
            document["TemplateParameters"]!.ToObject<Dictionary<string, string>>());
        // The second task sends the email with the sender name and address passed to Send,
        // addressed to the user's name and email.
        var email = saga["Tasks"]![1]!;
        Assert.Equal("SendEmail", (string)email["TaskType"]);
        Assert.Equal(new Dictionary<string, string>
            {
                ["IntendedTaskName"] = "SendEmail", ["ToEmail"] = "ann@example.com", ["ToName"] = "Ann Lee", ["Subject"] = "Email confirmation",
                ["FromName"] = "Support", ["FromEmail"] = "support@example.com", ["StageName"] = "Confirmation", ["TenantCode"] = "T1",
                ["ContentTemplateLayout"] = "ConfirmationEmail"
            }, email["EmailParameters"]!.ToObject<Dictionary<string, string>>());
    }
}

/*
 * Drives a Blazor sign-up form for one tenant. OnInitialized builds the SignUpModel and picks the
 * username type, the blur handlers recolour each input border, and OnChangePassword updates the
 * strength meter and error list while the user types. OnSubmitClick runs the captcha, validates
 * the whole model, calls SignUpAsync, sends a confirmation email when an email was entered and
 * then reloads onto the completion page. NewUser, the border CSS strings, ValidationError and
 * IsSubmitInProgress are the shared state that all these handlers read and the markup renders.
 */
using System.Linq.Expressions;
using System.Net;
using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.UI.Core;
using TELTATRO.Identity.UI.Core.Commands;
using TELTATRO.Identity.UI.Core.Configuration;
using TELTATRO.Identity.UI.Core.Validators;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Syncfusion.Blazor.SplitButtons;
using static TELTATRO.Common.OtherExtensions.StringFunctions;

namespace TELTATRO.Identity.UI.Components.EndUser;

public partial class SignupComponent : ComponentBase
{
    /// <summary>
    /// Used only by OnSubmitClick to start and stop the spinner, so it must be set before the first
    /// submit.
    /// </summary>
    public SfProgressButton SubmitButton;

    public SignUpModel NewUser { get; set; }

    [Inject] public IUserCommands UserCommands { get; set; }
    [Inject] public IConfirmationEmailSender ConfirmationEmailSender { get; set; }
    [Inject] public ICaptchaValidator CaptchaValidator { get; set; }
    [Inject] public IJSRuntime JSRuntime { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] public IOptions<EmailConfiguration> EmailConfiguration { get; set; }

    [Parameter] public string TenantCode { get; set; } 
    [Parameter] public bool AskForName { get; set; }
    [Parameter] public string LogoRelativeURL { get; set; }
    [Parameter] public string ValueToCustomerBlurb { get; set; }
    [Parameter] public string DefaultEmailOrPhone { get; set; }
    [Parameter] public string[] NewUserInitialSetOfRoleIDs { get; set; }

    public string BoxBorderCssFullName { get; set; }
    public string BoxBorderCssEmail { get; set; }
    public string BoxBorderCssPhone { get; set; }
    public string BoxBorderCssPassword { get; set; }

    /// <summary>
    /// Names the type the toggle would switch to: when the username type is Email this is "Phone",
    /// and otherwise it is "Email", including while NewUser is still null.
    /// </summary>
    public string ToggleText => NewUser?.UsernameType == UsernameType.Email ? UsernameType.Phone.ToString() : UsernameType.Email.ToString();

    public string[] PasswordValidationErrors { get; set; }

    public (int score, string description) PasswordStrength { get; set; }

    public string ValidationError { get; set; }

    /// <summary>
    /// The email, phone and password checks must pass regardless of the username type, so each
    /// validator has to accept the field that is hidden or left blank; the name check counts only
    /// when AskForName shows its box.
    /// </summary>
    public bool IsFormValid() => (!AskForName || NewUser.IsValidFullName()) && NewUser.IsValidEmail() && NewUser.IsValidPhone() && NewUser.IsValidPassword();

    public bool IsSubmitInProgress { get; set; }

    protected override void OnInitialized()
    {
        // Null and empty codes are both rejected before NewUser exists, so every handler can
        // assume a model.
        if (string.IsNullOrEmpty(TenantCode))
            throw new ArgumentNullException(nameof(TenantCode));

        NewUser = new(TenantCode);

        BoxBorderCssFullName = "e-default";
        BoxBorderCssEmail = "e-default";
        BoxBorderCssPhone = "e-default";
        BoxBorderCssPassword = "e-default";

        // The parse ignores case, so "phone" selects Phone, and since it also accepts numeric
        // text, "1" maps to that enum value; null or unknown text keeps the model's own default.
        if (Enum.TryParse(DefaultEmailOrPhone, true, out UsernameType usernameType)) NewUser.UsernameType = usernameType;

        IsSubmitInProgress = false;
    }

    /// <summary>
    /// When the Submit button is clicked we validate the captcha and form and call the sign up method.
    /// </summary>
    private async Task OnSubmitClick(MouseEventArgs mouseEventArgs)
    {
        // Guards against a second click while a submit is awaiting; it returns before the try, so
        // only the submit that set the flag clears it in finally.
        if (IsSubmitInProgress) return;
        IsSubmitInProgress = true;

        try
        {
            await SubmitButton.StartAsync();//start the spin

            // The captcha token comes from the page's runCaptcha script with action "submit";
            // anything Check throws skips validation and lands in the catch, which shows its
            // message.
            string token = await JSRuntime.InvokeAsync<string>("runCaptcha", "submit");
            await CaptchaValidator.Check(token);

            if (IsFormValid())
            {
                (bool success, string message) commandResult = await UserCommands.SignUpAsync(new(NewUser, NewUserInitialSetOfRoleIDs));

                // Encoding comes before the newline swap, so the inserted <br /> tags are the only
                // markup that survives.
                if (!commandResult.success) ValidationError = WebUtility.HtmlEncode(commandResult.message).Replace(Environment.NewLine, "<br />"); 
                else
                {
                    // Phone is the fallback username, and a non-blank email replaces it; only that
                    // path sends the confirmation email.
                    string userName = NewUser.Phone;

                    if (!string.IsNullOrWhiteSpace(NewUser.Email))
                    {
                        userName = NewUser.Email;
                        await ConfirmationEmailSender.Send(NewUser, commandResult.message, 
                            EmailConfiguration.Value.FromName, EmailConfiguration.Value.FromEmail);
                    }

                    // The second argument forces a full page load, and a null username is sent as
                    // an empty query value.
                    NavigationManager.NavigateTo("SignUpCompleted?username=" + Uri.EscapeDataString(userName ?? ""), true);
                }
            }
            else
            {
                ValidationError = "Could not validate sign up.  Please check the entry and try again.";
                StateHasChanged();
            }
        }
        catch (Exception e)
        {
            // The null-conditional covers HtmlEncode returning null when it is given null.
            ValidationError = WebUtility.HtmlEncode(e.Message)?.Replace(Environment.NewLine, "<br />");
            StateHasChanged();
        }
        finally
        {
            // Runs on every outcome, including after navigation, so the flag clears and the
            // spinner stops even when the captcha or sign-up throws.
            IsSubmitInProgress = false;
            await SubmitButton.StopAsync();
            await SubmitButton.EndProgressAsync();
        }
    }

    /// <summary>
    /// A blank field gets no class rather than "e-error", so leaving an empty box is not flagged
    /// until submit.
    /// </summary>
    private void OnBlurNameInput(FocusEventArgs focusEventArgs) => 
        BoxBorderCssFullName = string.IsNullOrEmpty(NewUser.Name) ? "" : NewUser.IsValidFullName() ? "e-success" : "e-error";

    private void OnBlurEmailInput(FocusEventArgs focusEventArgs) => 
        BoxBorderCssEmail = string.IsNullOrEmpty(NewUser.Email) ? "" : NewUser.IsValidEmail() ? "e-success" : "e-error";

    private void OnBlurPhoneInput(FocusEventArgs focusEventArgs) => 
        BoxBorderCssPhone = string.IsNullOrEmpty(NewUser.Phone) ? "" : NewUser.IsValidPhone() ? "e-success" : "e-error";

    private void OnBlurPasswordInput(FocusEventArgs focusEventArgs) => 
        BoxBorderCssPassword = string.IsNullOrEmpty(NewUser.Password) ? "" : NewUser.IsValidPassword() ? "e-success" : "e-error";

    private void ToggleEmailOrPhone() => 
        NewUser.UsernameType = NewUser.UsernameType == UsernameType.Email ? UsernameType.Phone : UsernameType.Email;

    private async Task OnChangePassword(ChangeEventArgs changeEventArgs)
    {
        // Clears the border colour while typing, and the blur handler sets it again later.
        BoxBorderCssPassword = "";

        //apparently this task delay trick (below) is needed for things to work in .Net 5
        //the same thing happens with the change event hooked onto the controls inside Material Dialog control
        //was not able to figure out why
        await Task.Delay(200);

        // Reads the typed value only after the delay, and a null value clears the password.
        NewUser.Password = changeEventArgs.Value?.ToString();

        if (!NewUser.Password.IsNullOrEmpty())
        {
            // An invalid password shows score 0 with "Keep going...", while an empty one leaves
            // the previous strength untouched.
            PasswordStrength = NewUser.IsValidPassword()
                ? NewUser.EvaluatePasswordStrength()
                : (0, "Keep going...");
        }

        // The error list is refreshed on every change, including when the password is empty.
        PasswordValidationErrors = NewUser.GetPasswordValidationErrors();
    }

    public string PasswordInputType { get; set; } = "password";

    /// <summary>
    /// Puts the submit button fourth in tab order and gives it a fixed element id.
    /// </summary>
    public Dictionary<string, object> SignUpButtonAttributes { get; set; } = new()
    {
        { "tabindex", "4" },
        { "id", "submit-button" }
    };

    public void TogglePasswordInputType()
    {
        PasswordInputType = PasswordInputType == "password" ? "text" : "password";
    }

    private string GetPasswordMeterBgColor()
    {
        // Any score outside 0 to 4 falls to the default arm and shows as danger.
        return PasswordStrength.score switch
        {
            0 or 1 => "bg-danger",
            2 => "bg-warning",
            3 or 4 => "bg-success",
            _ => "bg-danger"
        };
    }

    private string GetPasswordMeterWidth()
    {
        // The meter never reads empty: score 0 gives 20%, score 2 gives 60% and score 4 gives
        // 100%.
        return (20 + PasswordStrength.score * 20) + "%";
    }
}

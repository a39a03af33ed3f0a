/*
 * Runs the change-password form: it builds the model and its EditContext on init, refreshes the
 * strength meter and error list as the user types, and colours the input border on blur. On submit
 * it validates, reads the current user's id from the authentication state and calls
 * UserCommands.ChangePassword. On success it shows a toast, then does a full reload of
 * RedirectUrl. IsSubmitInProgress blocks overlapping submissions, and the SubmitButton and
 * ToastObj references must be bound by the markup before the submit handler runs.
 */
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.SplitButtons;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
namespace TELTATRO.Identity.UI.Components.EndUser
{
    public partial class ChangePasswordComponent
    {
        #region Parameters

        /// <summary>
        /// Gets or sets the RedirectUrl.
        /// </summary>
        [Parameter]
        public string RedirectUrl { get; set; }

        /// <summary>
        /// Used only after a successful change, to force a full page load of RedirectUrl.
        /// </summary>
        [Inject] public NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Gets or sets the UserCommands.
        /// </summary>
        [Inject] public IUserCommands UserCommands { get; set; }

        /// <summary>
        /// Supplies the signed-in user's claims, and the NameIdentifier claim value is the user id
        /// passed to ChangePassword.
        /// </summary>
        [Inject] public Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        #endregion Parameters

        #region Properties

        /// <summary>
        /// Gets or sets the BoxBorderCss.
        /// </summary>
        public string BoxBorderCssPassword { get; set; }

        /// <summary>
        /// Gets or sets the PasswordValidationErrors.
        /// </summary>
        public string[] PasswordValidationErrors { get; set; }

        /// <summary>
        /// Gets or sets the PasswordStrength.
        /// </summary>
        public (int passwordStrength, string passwordStrengthText) PasswordStrength { get; set; }

        /// <summary>
        /// Gets or sets the PasswordModel.
        /// </summary>
        public ChangePasswordModel PasswordModel { get; set; }

        /// <summary>
        /// Gets or sets the IsSubmitInProgress.
        /// </summary>
        public bool IsSubmitInProgress { get; set; }

        /// <summary>
        /// Gets or sets the SubmitButtonAttributes.
        /// </summary>
        public Dictionary<string, object> SubmitButtonAttributes { get; set; } = new Dictionary<string, object>() { { "tabindex", "4" }, { "id", "submit-button" }, };

        #endregion Properties

        #region Declarations

        /// <summary>
        /// Gets or sets the EditContext for form.
        /// </summary>
        private EditContext editContextForChangePassword { get; set; }

        /// <summary>
        /// Submit Button instance.
        /// </summary>
        public SfProgressButton SubmitButton;

        /// <summary>
        /// SfToast instance
        /// </summary>
        private SfToast ToastObj;

        public const string ToastPosition = "Right";
        #region Methods

        #region Event Handlers

        /// <summary>
        /// Called when initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            // The EditContext keeps this exact instance, so replacing PasswordModel later would
            // leave validation running against the old object.
            this.PasswordModel = new ChangePasswordModel();
            editContextForChangePassword = new EditContext(PasswordModel);
            this.IsSubmitInProgress = false;
        }

        /// <summary>
        /// Handles the <see cref="OnBlur" /> event of the <see cref="Microsoft.AspNetCore.Components.Web.FocusEventArgs" /> instance.
        /// </summary>
        /// <param name="focusEventArgs">The <see cref="Microsoft.AspNetCore.Components.Web.FocusEventArgs" /> instance containing the event data.</param>
        private void OnBlurPasswordInput(Microsoft.AspNetCore.Components.Web.FocusEventArgs focusEventArgs)
        {
            // An empty field gets no border class, so a blank input shows neither success nor
            // error.
            if (string.IsNullOrEmpty(this.PasswordModel.NewPassword))
                this.BoxBorderCssPassword = "";
            else
                this.BoxBorderCssPassword = this.PasswordModel.IsValidPassword() ? "e-success" : "e-error";
        }

        /// <summary>
        /// Check form in valid state or not.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is valid form] [the specified component]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFormValid() => PasswordModel.IsValidPassword();

        /// <summary>
        /// Handles the <see cref="OnSubmitClick" /> event.
        /// </summary>
        private async void OnSubmitClick()
        {
            // Validate runs the validators attached to this EditContext and returns false if any
            // message exists, so an invalid form returns before the progress button starts.
            if (!this.editContextForChangePassword.Validate())
                return;
            // The handler is async void and can be clicked again while awaiting, so this flag
            // stops a second submission from running alongside the first.
            if (this.IsSubmitInProgress)
            {
                return;
            }
            this.IsSubmitInProgress = true;
            try
            {
                // Starts the button's progress state, which the finally block always stops and
                // ends.
                await this.SubmitButton.StartAsync(0d);

                // The list is rebuilt from the model on each submit, so server errors from an
                // earlier attempt are dropped and only the current ones are appended below.
                PasswordValidationErrors = PasswordModel.GetPasswordValidationErrors();

                if (IsFormValid())
                {
                    var authState = await this.AuthenticationStateProvider.GetAuthenticationStateAsync();
                    // If no NameIdentifier claim exists, userId is null and is passed to
                    // ChangePassword as is.
                    var userId = authState.User.Claims.FirstOrDefault(x => x.Type == System.Security.Claims.ClaimTypes.NameIdentifier)?.Value;
                    var errors = await this.UserCommands.ChangePassword(userId, PasswordModel.NewPassword);
                    // A null or empty error collection counts as success.
                    if (errors is not null && errors.Any())
                        PasswordValidationErrors = PasswordValidationErrors.Concat(errors).ToArray();
                    else
                    {
                        await ToastObj.ShowAsync(new ToastModel
                        {
                            Title = "Success!",
                            Content = "Password has changed successfully",
                            CssClass = "e-toast-success",
                            Icon = "e-success toast-icons"
                        });
                        // Waits 3000 ms so the success toast is visible before navigation replaces
                        // the page.
                        await System.Threading.Tasks.Task.Delay(3000);
                        NavigationManager.NavigateTo(RedirectUrl, true);
                    }
                }
                // The framework does not await an async void handler, so a re-render is requested
                // explicitly to show the new errors.
                StateHasChanged();

            }
            catch (Exception ex)
            {
                // Any exception, from the auth lookup, ChangePassword or the toast itself, ends
                // here with the same generic warning, and its details are not shown.
                await ToastObj.ShowAsync(new ToastModel
                {
                    Title = "Warning!",
                    Content = "Password change failed",
                    CssClass = "e-toast-warning",
                    Icon = "e-warning toast-icons"
                });
                StateHasChanged();
            }
            finally
            {
                // The flag is cleared even after a failure, so the user can retry.
                this.IsSubmitInProgress = false;
                await this.SubmitButton.StopAsync();
                await this.SubmitButton.EndProgressAsync();

            }
        }

        private string GetPasswordMeterBgColor()
        {
            // Maps strength scores to Bootstrap background classes, for example 2 gives bg-warning
            // and 4 gives bg-success; any value outside 0 to 4 falls back to bg-danger.
            return this.PasswordStrength.passwordStrength switch
            {
                0 or 1 => "bg-danger",
                2 => "bg-warning",
                3 or 4 => "bg-success",
                _ => "bg-danger",
            };
        }

        private async System.Threading.Tasks.Task OnChangePassword(Microsoft.AspNetCore.Components.ChangeEventArgs changeEventArgs)
        {
            BoxBorderCssPassword = "";
            // Waits 200 ms before storing the typed value, after the border class has already been
            // cleared.
            await System.Threading.Tasks.Task.Delay(200);
            PasswordModel.NewPassword = changeEventArgs.Value?.ToString();
            // An empty value leaves PasswordStrength at its previous score, and a non-empty
            // invalid password resets it to 0 with the text "Keep going...".
            if (!PasswordModel.NewPassword.IsNullOrEmpty())
                this.PasswordStrength = this.PasswordModel.IsValidPassword() ? this.PasswordModel.EvaluatePasswordStrength() : (0, "Keep going...");
            // The error list is recomputed on every change, including when the field is emptied.
            PasswordValidationErrors = PasswordModel.GetPasswordValidationErrors();
        }

        private string GetPasswordMeterWidth()
        {
            // Width is 20% plus 20% per strength point, so score 0 gives 20% and score 4 gives
            // 100%.
            return (20 + (PasswordStrength.passwordStrength * 20)).ToString() + "%";
        }
        #endregion Event Handlers
        #endregion Methods
        #endregion Declarations

    }
}

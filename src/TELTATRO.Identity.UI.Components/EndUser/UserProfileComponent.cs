/*
 * Renders a profile editor for the signed-in user, built by hand with RenderTreeBuilder rather
 * than Razor markup. After the first render, OnAfterRenderAsync finds the user through the
 * NameIdentifier claim and fills userProfile from stored account fields plus fields read from the
 * user's claims. The form's inputs bind straight into userProfile. A valid submit reloads the
 * user, and RunCommands writes the changes through IUserCommands before an optional redirect.
 * While the email is unconfirmed, a button sends a confirmation email whose subject and body come
 * from component parameters.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.Extensions.Localization;
using TELTATRO.Identity.Core.Helpers;
using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.DataAccess.Queries;

namespace TELTATRO.Identity.UI.Components.EndUser;

public class UserProfileComponent : ComponentBase
{
    [Inject] public AuthenticationStateProvider? AuthenticationStateProvider { get; set; }
    [Inject] private IStringLocalizer<UserProfileModel> Localizer { get; set; }
    [Inject] private IUserQueries UserQueries { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IEmailSender EmailSender { get; set; }
    [Inject] private IUserCommands UserCommands { get; set; }
    /// <summary>
    /// Passed unchanged as the subject and body of the message sent by SendVerificationEmail.
    /// </summary>
    [Parameter] public string? ConfirmationEmailTitle { get; set; }
    [Parameter] public string? ConfirmationEmailBody { get; set; }
    /// <summary>
    /// Navigated to after a save only when it is not null, empty or whitespace.
    /// </summary>
    [Parameter] public string? RedirectUrl { get; set; }
    /// <summary>
    /// Replaced by a new instance in LoadProfileModel. The binding lambdas read this field each
    /// time they run, so they always target the current instance. EditForm is handed the new Model
    /// on the next render.
    /// </summary>
    public UserProfileModel userProfile = new();
    /// <summary>
    /// Starts true so the Save button stays disabled and the wait message shows until the
    /// first-render load finishes.
    /// </summary>
    private bool _isBusy = true;
    /// <summary>
    /// Once set, this flag is never cleared, so the send button stays disabled for the life of the
    /// component.
    /// </summary>
    private bool _isVerificationEmailSent;
    private bool _isVerificationEmailSendProgress;

    /// <summary>
    /// EditForm calls this only after DataAnnotationsValidator passes. Setting _isBusy before the
    /// first await lets the render that follows the event show the disabled button while the save
    /// runs.
    /// </summary>
    private async Task HandleValidSubmit()
    {

        _isBusy = true;

        // The user is fetched again at submit time, so the comparisons in RunCommands are made
        // against current stored values rather than the ones loaded at first render.
        await RunCommands(await GetAuthenticatedUser(), userProfile);

        // Client-side navigation without a forced reload. It happens before _isBusy is reset.
        if (!string.IsNullOrWhiteSpace(RedirectUrl))
            NavigationManager.NavigateTo(RedirectUrl, false, false);

        _isBusy = false;
    }

    /// <summary>
    /// Both flags are set and StateHasChanged is called before the await, so the button disables
    /// and the wait text appears at once rather than after the send completes.
    /// </summary>
    private async Task SendVerificationEmail()
    {
        _isVerificationEmailSent = true;
        _isVerificationEmailSendProgress = true;

        StateHasChanged();

        // The address comes from the stored user, fetched again here, not from what is currently
        // typed in the email input.
        await EmailSender.SendEmailAsync((await GetAuthenticatedUser()).Email, ConfirmationEmailTitle, ConfirmationEmailBody);

        _isVerificationEmailSendProgress = false;
        _isVerificationEmailSent = true;
    }

    /// <summary>
    /// Resolves the current user from the NameIdentifier claim of the authentication state and
    /// loads the stored record for that id.
    /// </summary>
    private async Task<UserIdentity> GetAuthenticatedUser()
    {
        var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        var userId = authState.User.Claims.FirstOrDefault(x => x.Type == System.Security.Claims.ClaimTypes.NameIdentifier)?.Value;
        return await UserQueries.GetUser(userId);
    }

    /// <summary>
    /// Loading runs only on the first render. That render shows an empty busy form, and
    /// StateHasChanged then triggers a second render with the loaded values.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await LoadProfileModel(await GetAuthenticatedUser());
            _isBusy = false;
            StateHasChanged();

        }

    }

    /// <summary>
    /// Merges identity columns (username, email, phone, confirmation) with profile fields that
    /// OpenIdClaimHelpers extracts from the user's claims. Any edits made before loading are
    /// overwritten by the new instance.
    /// </summary>
    private async Task LoadProfileModel(UserIdentity user)
    {
        var claims = await GetUserClaims(user.Id);

        var openIdProfile = OpenIdClaimHelpers.ExtractProfileInfo(claims);

        userProfile = new UserProfileModel
        {

            Username = user.UserName,
            Email = user.Email,
            PhoneNumber = user.PhoneNumber,
            IsEmailConfirmed = user.EmailConfirmed,
            Name = openIdProfile.FullName,
            Website = openIdProfile.Website,
            Profile = openIdProfile.Profile,
            Country = openIdProfile.Country,
            Region = openIdProfile.Region,
            PostalCode = openIdProfile.PostalCode,
            Locality = openIdProfile.Locality,
            StreetAddress = openIdProfile.StreetAddress
        };
    }

    /// <summary>
    /// Converts the stored claim records into System.Security.Claims.Claim objects in their stored
    /// order, yielding an empty list when the user has none.
    /// </summary>
    private async Task<IList<System.Security.Claims.Claim>> GetUserClaims(string userId)
    {
        var userClaims = await UserQueries.GetUserClaims(userId);
        IList<System.Security.Claims.Claim> claims = new List<System.Security.Claims.Claim>();
        foreach (var claim in userClaims)
        {
            claims.Add(new System.Security.Claims.Claim(claim.ClaimType, claim.ClaimValue));
        }

        return claims;
    }

    public async Task RunCommands(UserIdentity user, UserProfileModel profile)
    {
        if (profile.Email != user.Email)
            await UserCommands.SetEmailAsync(user.Id, profile.Email);

        if (profile.PhoneNumber != user.PhoneNumber)
            await UserCommands.SetPhoneNumberAsync(user.Id, profile.PhoneNumber);

         await UserCommands.UpdateUserProfileAsync(user.Id, profile);
    }

    /// <summary>
    /// Sequence numbers are fixed constants per call site so the renderer can match frames between
    /// renders. The EditContext argument passed to ChildContent is not used.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h4");
        builder.AddContent(1, Localizer["Title"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(2, "\n\n");

        builder.OpenComponent<EditForm>(3);
        builder.AddComponentParameter(4, "Model", userProfile);
        builder.AddComponentParameter(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => RenderFormContent(formBuilder)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Fields appear in a fixed order. Two ValidationSummary instances show the same messages above
    /// and below the fields.
    /// </summary>
    private void RenderFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\n    ");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "text-danger");
        builder.OpenComponent<ValidationSummary>(4);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n\n    ");

        // The readonly flag only marks the input in the browser. Username stays in the model that
        // UpdateUserProfileAsync receives.
        RenderTextField(builder, 6, "username", "UserName", userProfile.Username,
            value => userProfile.Username = value, () => userProfile.Username, true);
        builder.AddMarkupContent(7, "\n\n    ");

        // A hidden input that round-trips IsEmailConfirmed through a binder.
        // SetUpdatesAttributeName tells the renderer that onchange updates the value attribute.
        builder.OpenElement(8, "input");
        builder.AddAttribute(9, "type", "hidden");
        builder.AddAttribute(10, "value", BindConverter.FormatValue(userProfile.IsEmailConfirmed));
        builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, value => userProfile.IsEmailConfirmed = value, userProfile.IsEmailConfirmed));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n\n    ");

        RenderEmailField(builder, 13);
        builder.AddMarkupContent(14, "\n\n    ");

        RenderTextField(builder, 15, "phone", "PhoneNumber", userProfile.PhoneNumber,
            value => userProfile.PhoneNumber = value, () => userProfile.PhoneNumber);
        builder.AddMarkupContent(16, "\n\n    ");

        RenderTextField(builder, 17, "name", "Name", userProfile.Name,
            value => userProfile.Name = value, () => userProfile.Name);
        builder.AddMarkupContent(18, "\n\n    ");

        RenderTextField(builder, 19, "website", "Website", userProfile.Website,
            value => userProfile.Website = value, () => userProfile.Website);
        builder.AddMarkupContent(20, "\n\n    ");

        RenderTextField(builder, 21, "profile", "Profile", userProfile.Profile,
            value => userProfile.Profile = value, () => userProfile.Profile);
        builder.AddMarkupContent(22, "\n\n    ");

        RenderTextField(builder, 23, "addr", "StreetAddress", userProfile.StreetAddress,
            value => userProfile.StreetAddress = value, () => userProfile.StreetAddress);
        builder.AddMarkupContent(24, "\n\n    ");

        RenderTextField(builder, 25, "locality", "Locality", userProfile.Locality,
            value => userProfile.Locality = value, () => userProfile.Locality);
        builder.AddMarkupContent(26, "\n\n    ");

        RenderTextField(builder, 27, "region", "Region", userProfile.Region,
            value => userProfile.Region = value, () => userProfile.Region);
        builder.AddMarkupContent(28, "\n\n    ");

        RenderTextField(builder, 29, "pcode", "PostalCode", userProfile.PostalCode,
            value => userProfile.PostalCode = value, () => userProfile.PostalCode);
        builder.AddMarkupContent(30, "\n\n    ");

        RenderTextField(builder, 31, "country", "Country", userProfile.Country,
            value => userProfile.Country = value, () => userProfile.Country);
        builder.AddMarkupContent(32, "\n\n    ");

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "d-flex align-items-center");
        builder.OpenElement(35, "button");
        builder.AddAttribute(36, "class", "btn btn-primary mr-3");
        builder.AddAttribute(37, "type", "submit");
        // Blazor omits a boolean attribute when its value is false, so the button is enabled once
        // _isBusy is false.
        builder.AddAttribute(38, "disabled", _isBusy);
        builder.AddContent(39, Localizer["Save"].Value);
        builder.CloseElement();
        if (_isBusy)
        {
            builder.OpenElement(40, "span");
            builder.AddContent(41, Localizer["WaitMsg"].Value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n\n    ");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "mt-3 text-danger");
        builder.OpenComponent<ValidationSummary>(45);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The region lets the inner sequence numbers restart at 0 under the caller's sequence. A
    /// confirmed email shows only the input, while an unconfirmed one adds the send button and its
    /// status text.
    /// </summary>
    private void RenderEmailField(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", "email");
        builder.AddContent(4, Localizer["Email"].Value);
        builder.CloseElement();

        if (userProfile.IsEmailConfirmed)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "input-group");
            // Sequence 7 here and 8 in the other branch make the renderer treat the two email
            // inputs as distinct frames when confirmation state changes, instead of patching one
            // into the other.
            AddEmailInput(builder, 7);
            builder.CloseElement();
        }
        else
        {
            AddEmailInput(builder, 8);
            builder.AddMarkupContent(9, "\n            ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex align-items-center");
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "type", "button");
            // Disabled both while sending and after a send.
            builder.AddAttribute(14, "disabled", _isVerificationEmailSent || _isVerificationEmailSendProgress);
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendVerificationEmail));
            builder.AddAttribute(16, "class", "btn btn-link mr-1");
            builder.AddContent(17, Localizer["SendVerificationEmail"].Value);
            builder.CloseElement();
            // The progress message takes precedence, so "VerificationSent" appears only after the
            // send finishes.
            if (_isVerificationEmailSendProgress)
            {
                builder.OpenElement(18, "span");
                builder.AddAttribute(19, "class", "small");
                builder.AddContent(20, Localizer["WaitMsg"].Value);
                builder.CloseElement();
            }
            else if (_isVerificationEmailSent)
            {
                builder.OpenElement(21, "span");
                builder.AddAttribute(22, "class", "text-success small");
                builder.AddContent(23, Localizer["VerificationSent"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wrapped in its own region so it can be emitted from either branch of RenderEmailField under
    /// different outer sequences.
    /// </summary>
    private void AddEmailInput(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputText>(0);
        builder.AddComponentParameter(1, "class", "form-control");
        builder.AddComponentParameter(2, "id", "email");
        builder.AddComponentParameter(3, "Value", userProfile.Email);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => userProfile.Email = value));
        // InputText derives the FieldIdentifier from this expression, so validation messages and
        // CSS state attach to userProfile.Email.
        builder.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => userProfile.Email));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Value is a snapshot taken at render time, setValue writes edits back to userProfile, and
    /// valueExpression identifies the field for validation. InputText passes class, readonly and id
    /// on to the rendered input element as unmatched attributes.
    /// </summary>
    private void RenderTextField(RenderTreeBuilder builder, int sequence, string id, string labelKey, string value,
        Action<string> setValue, Expression<Func<string>> valueExpression, bool readOnly = false)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", id);
        builder.AddContent(4, Localizer[labelKey].Value);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n        ");

        builder.OpenComponent<InputText>(6);
        builder.AddComponentParameter(7, "class", "form-control");
        // Sequence 8 is skipped when not read-only. Sequence numbers only need to increase, so the
        // gap is allowed.
        if (readOnly)
            builder.AddComponentParameter(8, "readonly", true);
        builder.AddComponentParameter(9, "id", id);
        builder.AddComponentParameter(10, "Value", value);
        builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(12, "ValueExpression", valueExpression);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseRegion();
    }
}

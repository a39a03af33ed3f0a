using TELTATRO.Identity.DataAccess;
using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Identity;
using Syncfusion.Blazor.Popups;

namespace TELTATRO.Identity.UI.Components.Admin;

public partial class SetPasswordDialog : ComponentBase
{
    [Inject] private IUserCommands? UserCommands { get; set; }

    [Parameter] public UserRecord? UserRecord { get; set; }

    [Parameter]
    public EventCallback<(DialogResult Result, UserRecord User, IEnumerable<string>? Errors)> Closed { get; set; }

    public string? NewPassword { get; set; }

    private SfDialog? _dialog;
    private string? _exceptionMessage;
    private bool _isVisible;

    private async Task ChangePassword()
    {
        try
        {
            var errors = await UserCommands!.ChangePassword(UserRecord!.ID, NewPassword!);

            // A null or empty error list counts as success; only a non-empty list reports Failure
            // and closes with the errors.
            if (errors?.Any() == true)
            {
                await Closed.InvokeAsync((DialogResult.Failure, UserRecord!, errors));
                await _dialog!.HideAsync();
            }
            else
            {
                // Clearing the bound password before closing keeps the old value from reappearing
                // when the dialog is shown again.
                NewPassword = "";
                StateHasChanged();

                await Closed.InvokeAsync((DialogResult.Success, UserRecord!, errors));
                await _dialog!.HideAsync();
            }
        }
        catch (Exception ex)
        {
            // An exception keeps the dialog open and shows the message below it; the message is
            // never cleared afterwards.
            _exceptionMessage = ex.Message;
            StateHasChanged();
        }
    }

    public void ShowDialog()
    {
        _isVisible = true;
    }

    private async Task Close(object args)
    {
        // Close runs for both the close icon and overlay clicks; checking Visible avoids sending
        // Cancelled for a dialog already hidden.
        if (_dialog!.Visible)
        {
            await Closed.InvokeAsync((DialogResult.Cancelled, UserRecord!, null));
            _isVisible = false;
        }
    }
}

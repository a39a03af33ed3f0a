/*
 * Edits a user record in a Syncfusion dialog. ShowDialog binds the caller's record and opens the
 * dialog. A valid submit saves the record through the injected user commands, and both submit and
 * cancel report their outcome through Closed before hiding the dialog.
 */
using TELTATRO.Identity.DataAccess;
using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Syncfusion.Blazor.Popups;

namespace TELTATRO.Identity.UI.Components.Admin;

public partial class EditUserDialog : ComponentBase
{
    [Inject] private IUserCommands? UserCommands { get; set; }
    [Parameter] public EventCallback<(DialogResult Result, UserRecord User)> Closed { get; set; }

    private SfDialog? _editUserDialog;
    private UserRecord userRecord = new UserRecord();

    public async Task ShowDialog(UserRecord user)
    {
        // The caller's record is edited in place, so Cancel leaves typed changes on that object
        // and passes it back with DialogResult.Cancelled.
        userRecord = user;

        await _editUserDialog!.ShowAsync();
    }

    private async Task CancelOutOfDialog()
    {
        // Closed is raised only when a handler is bound; the dialog hides either way.
        if (Closed.HasDelegate)
        {
            await Closed.InvokeAsync((DialogResult.Cancelled, userRecord!));
        }

        await _editUserDialog!.HideAsync();
    }

    private async Task HandleValidSubmit()
    {
        // If UpdateUser throws, Closed is not raised and the dialog stays open.
        await UserCommands!.UpdateUser(userRecord!);

        if (Closed.HasDelegate)
        {
            await Closed.InvokeAsync((DialogResult.Success, userRecord!));
        }

        await _editUserDialog!.HideAsync();
    }
}

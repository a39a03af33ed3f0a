/*
 * Asks the user to confirm a deletion. ShowDialog sets the visibility flag, and the Yes and No
 * handlers hide the Syncfusion dialog. Only Yes reports true through Confirmed.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Popups;

namespace TELTATRO.Identity.UI.Components.Admin;

public partial class DeleteConfirmationDialog : ComponentBase
{
    private SfDialog? _dialog;
    private bool _isVisible;

    [Parameter] public Func<string>? RecordFriendlyIDFunc { get; set; }

    [Parameter] public EventCallback<bool> Confirmed { get; set; }

    /// <summary>
    /// No never invokes Confirmed, so the caller gets no false value.
    /// </summary>
    private async Task NoClicked()
    {
        await _dialog!.HideAsync();
    }

    private async Task YesClicked()
    {
        await _dialog!.HideAsync();
        // Hide runs before the callback.
        await Confirmed.InvokeAsync(true);
    }

    public void ShowDialog()
    {
        _isVisible = true;
    }

    private void Close()
    {
        _isVisible = false;
    }
}

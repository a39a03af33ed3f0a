// Stand-in for Syncfusion.Blazor.Notifications (not served by any registry): a toast shown as plain HTML.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Popups;

namespace Syncfusion.Blazor.Notifications;

public class ToastModel
{
    public string Title { get; set; }
    public string Content { get; set; }
    public string CssClass { get; set; }
    public string Icon { get; set; }
}

public class SfToast : ComponentBase
{
    private ToastModel _shown;
    internal string X;

    [Parameter] public RenderFragment ChildContent { get; set; }

    // The toast stays until the next one replaces it.
    public async Task ShowAsync(ToastModel model)
    {
        _shown = model;
        await InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.CascadeToParts(this, ChildContent);
        if (_shown == null) return;
        b.OpenElement(4, "div");
        b.AddAttribute(5, "class", $"e-toast e-toast-{X?.ToLowerInvariant()} {_shown.CssClass}");
        b.OpenElement(6, "div");
        b.AddAttribute(7, "class", "e-toast-icon " + _shown.Icon);
        b.CloseElement();
        b.OpenElement(8, "div");
        b.AddAttribute(9, "class", "e-toast-title");
        b.AddContent(10, _shown.Title);
        b.CloseElement();
        b.OpenElement(11, "div");
        b.AddAttribute(12, "class", "e-toast-content");
        b.AddContent(13, _shown.Content);
        b.CloseElement();
        b.CloseElement();
    }
}

// Sets the side of the page the toast shows on ("Left", "Right"...), as a CSS class.
public class ToastPosition : ComponentBase
{
    [CascadingParameter] internal SfToast Toast { get; set; }
    [Parameter] public string X { get; set; }

    protected override void OnParametersSet() => Toast.X = X;
}

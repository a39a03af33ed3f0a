// Stand-in for Syncfusion.Blazor.SplitButtons (not served by any registry): a button that shows a spinner while in progress.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Popups;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.SplitButtons;

public enum SpinPosition { Right }

public class SfProgressButton : ComponentBase
{
    private bool _inProgress;
    private int _run;
    internal SpinPosition Position = SpinPosition.Right;

    [Parameter] public string Content { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public string CssClass { get; set; }
    // How long, in milliseconds, the progress runs before it ends on its own.
    [Parameter] public double Duration { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    public async Task StartAsync(double? percent = null)
    {
        _inProgress = true;
        var run = ++_run;
        await InvokeAsync(StateHasChanged);
        if (Duration > 0)
            _ = Task.Delay(TimeSpan.FromMilliseconds(Duration)).ContinueWith(_ => run == _run ? StopAsync() : Task.CompletedTask);
    }

    public async Task StopAsync()
    {
        _inProgress = false;
        _run++;
        await InvokeAsync(StateHasChanged);
    }

    public Task EndProgressAsync() => StopAsync();

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.CascadeToParts(this, ChildContent);
        b.OpenElement(4, "button");
        b.AddAttribute(5, "class", $"e-btn e-progress-btn{(IsPrimary ? " e-primary" : "")} {CssClass}");
        b.AddMultipleAttributes(6, Attributes);
        // A click only raises OnClick, and the spinner appears only after StartAsync is called,
        // whereas Syncfusion's progress button starts its progress on click by itself.
        b.AddAttribute(7, "onclick", OnClick);
        b.AddContent(8, Content);
        if (_inProgress)
        {
            b.OpenElement(9, "span");
            b.AddAttribute(10, "class", "e-spinner e-spin-" + Position.ToString().ToLowerInvariant());
            b.CloseElement();
        }
        b.CloseElement();
    }
}

public class ProgressButtonSpinSettings : ComponentBase
{
    [CascadingParameter] internal SfProgressButton Button { get; set; }
    [Parameter] public SpinPosition Position { get; set; }

    protected override void OnParametersSet() => Button.Position = Position;
}

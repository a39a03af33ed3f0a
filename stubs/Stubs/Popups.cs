// Stand-in for Syncfusion.Blazor.Popups (not served by any registry): a dialog that renders plain HTML while visible.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups;

public enum DialogEffect { None }

/// <summary>
/// Unlike Syncfusion's BeforeCloseEventArgs, this one has no Cancel flag, so an OnClose handler
/// cannot keep the dialog open.
/// </summary>
public class BeforeCloseEventArgs { }

public class OverlayModalClickEventArgs { }

public class SfDialog : ComponentBase
{
    private bool _passedVisible;
    internal DialogTemplates Templates;
    internal DialogEvents Events;
    internal readonly List<DialogButton> Buttons = new();

    [Parameter] public string ID { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public bool IsModal { get; set; }
    /// <summary>
    /// Target is stored but never read, so the dialog always renders in place; Syncfusion uses it
    /// to choose the element the dialog is shown in.
    /// </summary>
    [Parameter] public string Target { get; set; }
    [Parameter] public bool ShowCloseIcon { get; set; }
    [Parameter] public string Header { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    // The Visible parameter counts only when the value passed changes; re-renders that pass the
    // same value keep what ShowAsync or HideAsync set.
    public override Task SetParametersAsync(ParameterView parameters)
    {
        var shown = Visible;
        parameters.SetParameterProperties(this);
        if (!parameters.TryGetValue<bool>(nameof(Visible), out var passed) || passed == _passedVisible)
            Visible = shown;
        else
            _passedVisible = passed;
        return base.SetParametersAsync(ParameterView.Empty);
    }

    public async Task ShowAsync() => await SetVisible(true);

    public async Task HideAsync()
    {
        await SetVisible(false);
        if (Events != null) await Events.OnClose.InvokeAsync(new BeforeCloseEventArgs());
    }

    internal void Changed() => StateHasChanged();

    private async Task SetVisible(bool visible)
    {
        Visible = visible;
        await VisibleChanged.InvokeAsync(visible);
        await InvokeAsync(StateHasChanged);
    }

    private async Task CloseIconClicked()
    {
        if (Events != null) await Events.OnClose.InvokeAsync(new BeforeCloseEventArgs());
        await SetVisible(false);
    }

    private async Task OverlayClicked()
    {
        if (Events != null) await Events.OnOverlayModalClick.InvokeAsync(new OverlayModalClickEventArgs());
        // The stub closes the dialog after raising the overlay event, whereas Syncfusion leaves it
        // open and lets the handler decide whether to hide it.
        await SetVisible(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.CascadeToParts(this, ChildContent);
        if (!Visible) return;
        if (IsModal)
        {
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "e-dlg-overlay");
            b.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OverlayClicked));
            b.CloseElement();
        }
        b.OpenElement(7, "div");
        b.AddAttribute(8, "id", ID);
        b.AddAttribute(9, "class", "e-dialog");
        b.AddAttribute(10, "style", Width == null ? null : "width:" + Width);
        b.OpenElement(11, "div");
        b.AddAttribute(12, "class", "e-dlg-header");
        b.AddContent(13, Header);
        b.AddContent(14, Templates?.Header);
        if (ShowCloseIcon)
        {
            b.OpenElement(15, "button");
            b.AddAttribute(16, "type", "button");
            b.AddAttribute(17, "class", "e-dlg-closeicon-btn");
            b.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseIconClicked));
            b.AddContent(19, "×");
            b.CloseElement();
        }
        b.CloseElement();
        b.OpenElement(20, "div");
        b.AddAttribute(21, "class", "e-dlg-content");
        b.AddContent(22, Templates?.Content);
        b.CloseElement();
        b.OpenElement(23, "div");
        b.AddAttribute(24, "class", "e-footer-content");
        b.AddContent(25, Templates?.FooterTemplate);
        foreach (var button in Buttons)
        {
            b.OpenElement(26, "button");
            b.AddAttribute(27, "type", "button");
            b.AddAttribute(28, "class", button.IsPrimary ? "e-btn e-primary" : "e-btn");
            b.AddAttribute(29, "onclick", button.OnClick);
            b.AddContent(30, button.Content);
            b.CloseElement();
        }
        b.CloseElement();
        b.CloseElement();
    }
}

internal static class PartsCascade
{
    // Renders the child content, first in the caller's tree, with the component cascaded to the parts placed inside it.
    public static void CascadeToParts<T>(this RenderTreeBuilder b, T component, RenderFragment childContent)
    {
        b.OpenRegion(0);
        b.OpenComponent<CascadingValue<T>>(0);
        b.AddAttribute(1, "Value", component);
        b.AddAttribute(2, "IsFixed", true);
        b.AddAttribute(3, "ChildContent", childContent);
        b.CloseComponent();
        b.CloseRegion();
    }
}

// The parts below render nothing of their own: they hand their settings to the dialog around them.
public abstract class DialogPart : ComponentBase
{
    [CascadingParameter] internal SfDialog Dialog { get; set; }

    protected override void OnInitialized()
    {
        Register();
        Dialog.Changed();
    }

    protected abstract void Register();
}

public class DialogTemplates : DialogPart
{
    [Parameter] public RenderFragment Header { get; set; }
    [Parameter] public RenderFragment Content { get; set; }
    [Parameter] public RenderFragment FooterTemplate { get; set; }

    protected override void Register() => Dialog.Templates = this;
}

public class DialogEvents : DialogPart
{
    [Parameter] public EventCallback<BeforeCloseEventArgs> OnClose { get; set; }
    [Parameter] public EventCallback<OverlayModalClickEventArgs> OnOverlayModalClick { get; set; }

    protected override void Register() => Dialog.Events = this;
}

public class DialogButtons : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
}

public class DialogButton : DialogPart, IDisposable
{
    [Parameter] public string Content { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    protected override void Register() => Dialog.Buttons.Add(this);

    public void Dispose() => Dialog.Buttons.Remove(this);
}

public class DialogAnimationSettings : ComponentBase
{
    /// <summary>
    /// Effect is kept but nothing reads it, so no open or close animation plays, unlike Syncfusion.
    /// </summary>
    [Parameter] public DialogEffect Effect { get; set; }
}

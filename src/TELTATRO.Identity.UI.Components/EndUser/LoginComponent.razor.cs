/*
 * Shows a placeholder heading, then after rendering sends the browser to the Login page, passing
 * RedirectURL as the redirectUri query value.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Http;

namespace TELTATRO.Identity.UI.Components.EndUser
{
    public class LoginComponent : ComponentBase
    {
        [Inject] IHttpContextAccessor HttpContextAccessor { get; set; } = null;
        [Inject] NavigationManager NavigationManager { get; set; } = null;
        [Parameter] public string RedirectURL { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Shown only until the navigation after render takes effect.
            builder.AddMarkupContent(0, "<h3>Redirecting...</h3>");
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // RedirectURL is encoded, so any '&' or '#' inside it stays part of the return address.
            string loginURL = "Login?redirectUri=" + Uri.EscapeDataString(RedirectURL ?? "");
            // forceLoad true makes a full page request, so the server's Login endpoint handles it
            // rather than client-side routing.
            NavigationManager.NavigateTo(loginURL, true);

            await base.OnAfterRenderAsync(firstRender);
        }
    }
}

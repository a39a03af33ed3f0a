using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.Identity.UI.Components.EndUser
{
	public class LoginComponent : ComponentBase
	{
		[Parameter]
		public string RedirectURL { get; set; }

		[Inject]
		private NavigationManager NavigationManager { get; set; } = null!;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.AddMarkupContent(0, "<h3>Redirecting...</h3>");
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			var loginURL = $"Login?redirectUri={RedirectURL}";
			// Runs after every render; forceLoad makes the browser fetch the login page from the
			// server instead of routing within the app.
			NavigationManager.NavigateTo(loginURL, true);
			await base.OnAfterRenderAsync(firstRender);
		}
	}
}

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.Identity.UI.Components.EndUser
{
	public class SignUpCompletedComponent : ComponentBase
	{
		[Parameter]
		public string Email { get; set; }

		/// <summary>
		/// Sequence numbers stay fixed literals so the renderer's diff can match frames between
		/// renders.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.AddMarkupContent(0, "<h3>Thank you</h3>\n");
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "my-4");
			builder.AddMarkupContent(3, "\n    Account confirmation message was sent to ");
			builder.OpenElement(4, "span");
			// Email is added as encoded text, not markup; null leaves the span empty.
			builder.AddContent(5, Email);
			builder.CloseElement();
			builder.AddMarkupContent(6, ". Once you receive the email, click the link within the email to confirm your account. The link will take you to the login screen where you can login with the email address and password you’ve just created. Please check your junk mail if you are unable to locate the email in your inbox.\n");
			builder.CloseElement();
		}
	}
}

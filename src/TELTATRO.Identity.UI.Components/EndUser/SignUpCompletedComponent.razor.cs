/*
 * Renders the thank-you view shown after sign-up, naming the Email parameter inside a span within
 * a spaced div. The render tree is built in code, with fixed markup around one dynamic value.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.Identity.UI.Components.EndUser
{
    public class SignUpCompletedComponent : ComponentBase
    {
        [Parameter] public string Email { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0–6 are fixed constants that Blazor uses to match frames between
            // renders, so each stays unique and in source order.
            builder.AddMarkupContent(0, "<h3>Thank you</h3>\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "my-4");
            builder.AddMarkupContent(3, "\n    Account confirmation message was sent to ");
            builder.OpenElement(4, "span");
            // AddContent writes Email as text, so it is HTML-encoded, unlike the literal strings
            // passed to AddMarkupContent.
            builder.AddContent(5, Email);
            builder.CloseElement();
            builder.AddMarkupContent(6, ". Once you receive the email, click the link within the email to confirm your account. The link will take you to the login screen where you can login with the email address and password you’ve just created. Please check your junk mail if you are unable to locate the email in your inbox.\n");
            builder.CloseElement();
        }
    }
}

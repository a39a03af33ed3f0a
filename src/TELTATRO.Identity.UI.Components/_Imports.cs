/*
 * Component whose render tree stays empty, with missing-XML-comment warning 1591 suppressed around
 * it.
 */
#pragma warning disable 1591
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.Identity.UI.Components;

public class _Imports : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
	}
}
#pragma warning restore 1591

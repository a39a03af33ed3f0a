/*
 * Declares an internal class whose only member is an empty constructor.
 */
using Microsoft.AspNetCore.Components;

namespace TELTATRO.Identity.UI.Components;

internal class AboutMe
{
	public AboutMe()
	{
	}
}

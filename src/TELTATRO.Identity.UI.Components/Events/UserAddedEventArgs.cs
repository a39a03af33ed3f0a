using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.UI.Core.Model;

namespace TELTATRO.Identity.UI.Components.Events;

/// <summary>
/// Event arguments for the user added event.
/// </summary>
public class UserAddedEventArgs
{
	/// <summary>
	/// Exit value for record add page
	/// </summary>
	public DialogResult DialogResult { get; set; }

	/// <summary>
	/// Error message if any
	/// </summary>
	public string? ErrorMessage { get; set; }

	/// <summary>
	/// Record data transfer object
	/// </summary>
	public BasicUserInfo BasicUserInfo { get; set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="UserAddedEventArgs"/> class
	/// </summary>
	public UserAddedEventArgs()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="UserAddedEventArgs"/> class
	/// </summary>
	public UserAddedEventArgs(DialogResult dialogResult, string? errorMessage, BasicUserInfo basicUserInfo)
	{
		// Stores the values as given. After the parameterless constructor the properties keep
		// their defaults until they are set.
		DialogResult = dialogResult;
		ErrorMessage = errorMessage;
		BasicUserInfo = basicUserInfo;
	}
}

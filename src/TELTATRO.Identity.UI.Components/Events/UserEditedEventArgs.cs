using TELTATRO.Identity.DataAccess.Model;

namespace TELTATRO.Identity.UI.Components.Events;

/// <summary>
/// Event arguments for the user edited event.
/// </summary>
public class UserEditedEventArgs
{
	/// <summary>
	/// Exit value for record edit page
	/// </summary>
	public DialogResult DialogResult { get; set; }

	/// <summary>
	/// Row data transfer object
	/// </summary>
	public UserRecord UserRecord { get; set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="UserEditedEventArgs"/> class
	/// </summary>
	public UserEditedEventArgs()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="UserEditedEventArgs"/> class
	/// </summary>
	public UserEditedEventArgs(DialogResult dialogResult, UserRecord userRecord)
	{
		// Stores the values as given. After the parameterless constructor, UserRecord stays at its
		// default until it is assigned, so handlers must allow for that.
		DialogResult = dialogResult;
		UserRecord = userRecord;
	}
}

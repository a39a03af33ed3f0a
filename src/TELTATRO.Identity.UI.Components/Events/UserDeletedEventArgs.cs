namespace TELTATRO.Identity.UI.Components.Events;

/// <summary>
/// Event arguments for the user deleted event.
/// </summary>
public sealed class UserDeletedEventArgs : EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="UserDeletedEventArgs"/> class
	/// </summary>
	/// <param name="userID">The ID of the user that has been deleted.</param>
	public UserDeletedEventArgs(string userID)
	{
		// Stored as given and read-only afterwards, so a null or empty id is passed straight on to
		// handlers.
		UserID = userID;
	}

	/// <summary>
	/// Gets the ID of the user that has been deleted
	/// </summary>
	public string UserID { get; }
}

using System.Collections;

namespace TELTATRO.Identity.UI.Components.Events;

/// <summary>
/// Event arguments for the grid event raised before a record is submitted.
/// </summary>
public class RecordBeforeSubmitEventArgs : EventArgs
{
	/// <summary>
	/// Gets the current page id of the grid.
	/// </summary>
	public string ID { get; }

	/// <summary>
	/// Gets the value that indicates whether the grid action type is add.
	/// </summary>
	public bool IsNew { get; }

	/// <summary>
	/// Gets the changed Grid data object.
	/// </summary>
	public IDictionary<string, object> Data { get; }

	/// <summary>
	/// Gets or sets a boolean value that indicates whether the grid action is cancelled.
	/// </summary>
	public bool Cancelled { get; set; }

	/// <summary>
	/// Constructor for record before submit event argument.
	/// </summary>
	/// <param name="id">Specifies the page id of the grid.</param>
	/// <param name="isNew">Specifies a value that indicates whether the grid action type is add.</param>
	/// <param name="data">Specifies the changed Grid data object.</param>
	public RecordBeforeSubmitEventArgs(string id, bool isNew, IDictionary<string, object> data)
	{
		// Id, add flag and data are fixed at construction, and only Cancelled can change
		// afterwards.
		ID = id;
		IsNew = isNew;
		// Starts false, so the action goes ahead unless a handler sets it to true.
		Cancelled = false;
		// Handlers get the same dictionary instance the caller passed, so any change they make to
		// it is visible to the caller.
		Data = data;
	}
}

using System.Collections;

namespace TELTATRO.Identity.UI.Components.Events;

/// <summary>
/// Event arguments for the grid event raised when a record is submitted.
/// </summary>
public class RecordSubmitEventArgs : EventArgs
{
	/// <summary>
	/// Gets the current page id of the grid.
	/// </summary>
	public string ID { get; }

	/// <summary>
	/// Gets the changed Grid data object.
	/// </summary>
	public IDictionary<string, object> Data { get; }

	/// <summary>
	/// Gets the value that indicates whether the grid action type is add.
	/// </summary>
	public bool IsNew { get; }

	/// <summary>
	/// Constructor for record submit event argument.
	/// </summary>
	/// <param name="id">Specifies the page id of the grid.</param>
	/// <param name="isNew">Specifies the value that indicates whether the grid action type is add.</param>
	/// <param name="data">Specifies the changed Grid data object.</param>
	public RecordSubmitEventArgs(string id, bool isNew, IDictionary<string, object> data)
	{
		// Unlike the before-submit arguments, there is no Cancelled flag, so handlers of this
		// event cannot stop the action.
		ID = id;
		IsNew = isNew;
		// This holds the caller's dictionary instance itself, so entries changed by a handler are
		// seen by every other holder.
		Data = data;
	}
}

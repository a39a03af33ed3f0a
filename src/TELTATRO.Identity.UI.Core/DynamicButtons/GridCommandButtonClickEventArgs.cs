using System;
using System.Collections.Generic;

namespace TELTATRO.Identity.UI.Core.DynamicButtons
{
    /// <summary>
    /// Configuration containing the information the developer cares about when
    /// a button in the Telerik grid is clicked.
    /// </summary>
    public class GridCommandButtonClickEventArgs
    {
        /// <summary>
        /// The ID of the user record this button was clicked along with.
        /// </summary>
        public Guid UserID { get; set; }

        /// <summary>
        /// This is a set of data associated with the click event based on whatever
        /// data the developer wants to pass to the callback code generated when
        /// setting up this button to be drawn on the page. Could be used to pass
        /// any information up to the callback method when the button is clicked.
        /// </summary>
        public IDictionary<string, object> Data { get; set; }
    }
}

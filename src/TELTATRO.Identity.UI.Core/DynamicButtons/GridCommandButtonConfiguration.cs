using System;
using System.Threading.Tasks;

namespace TELTATRO.Identity.UI.Core.DynamicButtons
{
    /// <summary>
    /// Defines data needed for a Telerik Grid custom command button
    /// </summary>
    public class GridCommandButtonConfiguration
    {
        /// <summary>
        /// A UNIQUE key that identifies the command button that was clicked.
        /// </summary>
        public string ButtonKey { get; set; }

        /// <summary>
        /// The text of the ButtonKey. If the caller wants to display an icon
        /// they can instead use the <see cref="ButtonIconCss"/> field to control
        /// what the button displays.
        /// </summary>
        public string ButtonText { get; set; }

        /// <summary>
        /// What css class to use to display the icon for this button. This must follow
        /// the locations described at: https://docs.telerik.com/aspnet-core/components/buttons/icons
        /// </summary>
        public string ButtonIconCss { get; set; }

        /// <summary>
        /// A code block that should be excecuted when this button is clicked.
        /// </summary>
        public Func<GridCommandButtonClickEventArgs, Task> ButtonClicked { get; set; }


    }
}

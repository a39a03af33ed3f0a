/*
 * Describes one grid command button by key, text and icon CSS, with an async handler that receives
 * click args for the record type.
 */
namespace TELTATRO.Identity.UI.Core.DynamicButtons
{
    public class GridCommandButtonConfiguration<TGridRecord>
    {
        public string ButtonKey { get; set; }
        public string ButtonText { get; set; }
        public string ButtonIconCss { get; set; }
        public Func<GridCommandButtonClickEventArgs<TGridRecord>, Task> ButtonClicked { get; set; }
    }
}

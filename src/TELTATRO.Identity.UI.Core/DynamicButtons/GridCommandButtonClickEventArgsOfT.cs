/*
 * Pairs a user GUID with a grid record for a click handler.
 */
namespace TELTATRO.Identity.UI.Core.DynamicButtons
{
    public class GridCommandButtonClickEventArgs<TRecord>
    {
        public Guid UserID { get; set; }
        public TRecord Data { get; set; }
    }
}

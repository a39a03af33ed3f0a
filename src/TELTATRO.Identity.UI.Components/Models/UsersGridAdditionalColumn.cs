/*
 * An immutable pairing of a column name with an optional header text, both set once by the
 * constructor.
 */
namespace TELTATRO.Identity.UI.Components.Models
{
    public sealed class UsersGridAdditionalColumn
    {
        public string ColumnName { get; }
        public string HeaderText { get; }

        /// <summary>
        /// An omitted header text stays null, and neither argument is validated.
        /// </summary>
        public UsersGridAdditionalColumn(string columnName, string headerText = null)
        {
            ColumnName = columnName;
            HeaderText = headerText;
        }
    }
}

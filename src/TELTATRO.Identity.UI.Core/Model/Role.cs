/*
 * A role's id and name, both nullable.
 */
namespace TELTATRO.Identity.UI.Core.Model;

public class Role
{
    public string? Id { get; set; }
    public string? Name { get; set; }
}

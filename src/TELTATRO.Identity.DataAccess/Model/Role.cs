/*
 * A role held as an identifier and a name, both settable strings.
 */
namespace TELTATRO.Identity.DataAccess.Model;

public class Role
{
    public string Id { get; set; }
    public string Name { get; set; }
}

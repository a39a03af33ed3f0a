// Stand-in for NameParser (not served by any registry): splits a full name into its first and last word.
namespace NameParser;

public class HumanName
{
    public HumanName(string fullName)
    {
        var words = (fullName ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        First = words.Length > 0 ? words[0] : "";
        Last = words.Length > 1 ? words[^1] : "";
    }

    public string First { get; }
    public string Last { get; }
}

// Stand-in for the Zxcvbn.Core entry point (not served by any registry): hands on to the served zxcvbn-core package.
namespace Zxcvbn;

public static class Core
{
    public static Result EvaluatePassword(string password) => Zxcvbn.MatchPassword(password);
}

/*
 * Scores a password with Zxcvbn and pairs the score with a label from a fixed table of scores 0 to
 * 4. For example, score 3 returns (3, "Strong").
 */
using Zxcvbn;

namespace TELTATRO.Identity.UI.Core.Validators;

public class PasswordStrengthEvaluator
{
    private static readonly Dictionary<int, string> _levels = new()
    {
        { 0, "Weak" },
        { 1, "Not great" },
        { 2, "Better" },
        { 3, "Strong" },
        { 4, "Very strong" }
    };

    public (int StrengthScore, string StrengthLabel) Evaluate(string password)
    {
        Result score = Zxcvbn.Core.EvaluatePassword(password);

        return (score.Score, _levels[score.Score]);
    }
}

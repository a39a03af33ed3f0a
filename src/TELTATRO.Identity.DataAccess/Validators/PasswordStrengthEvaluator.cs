/*
 * Scores a password with zxcvbn and pairs the 0–4 score with a text label.
 */
using System.Collections.Generic;
using Zxcvbn;

namespace TELTATRO.Identity.DataAccess.Validators;

public class PasswordStrengthEvaluator
{
    private static readonly Dictionary<int, string> _levels = new Dictionary<int, string>
    {
        { 0, "Weak" },
        { 1, "Not great" },
        { 2, "Better" },
        { 3, "Strong" },
        { 4, "Very strong" }
    };

    public (int Score, string Level) Evaluate(string password)
    {
        var result = Core.EvaluatePassword(password);
        // A score of 3 gives (3, "Strong"); a score with no entry in the table would throw
        // KeyNotFoundException.
        return (result.Score, _levels[result.Score]);
    }
}

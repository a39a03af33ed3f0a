/*
 * Applies three independent regex rules to a password and adds one message for each rule it fails.
 * The password is valid only when the error list is empty.
 */
using System.Text.RegularExpressions;

namespace TELTATRO.Identity.DataAccess.Validators;

public class BasicPasswordValidator : IPasswordValidator
{
    private readonly Regex hasMinimum8Chars = new Regex(@".{8,}");
    private readonly Regex hasNumber = new Regex(@"[0-9]+");
    /// <summary>
    /// Matches ASCII capitals only, so an accented capital such as É does not count.
    /// </summary>
    private readonly Regex hasUpperChar = new Regex(@"[A-Z]+");

    public (bool isValid, string[] errors) IsValid(string password)
    {
        var errors = new List<string>();

        password ??= string.Empty;

        // Every rule runs even after an earlier one fails. "abcdefgh" passes the length rule but
        // adds the number and capital errors, and null becomes an empty string that fails all
        // three.
        if (!hasMinimum8Chars.IsMatch(password)) errors.Add("Length must be greater than 8 characters");

        if (!hasNumber.IsMatch(password)) errors.Add("Passowrd must contain numbers");

        if (!hasUpperChar.IsMatch(password)) errors.Add("Password must container capital letters");


        return (errors.Count == 0, errors.ToArray());
    }
}

/*
 * Checks a password against three regex rules and collects one message for each rule that fails.
 * The password is valid only when no message was collected.
 */
using System.Text.RegularExpressions;

namespace TELTATRO.Identity.UI.Core.Validators;

public class BasicPasswordValidator : IPasswordValidator
{
    /// <summary>
    /// IsMatch searches anywhere in the string. Rules pass with eight consecutive non-newline
    /// characters, one digit 0–9 and one capital A–Z, so "Abcdefg1" passes all three.
    /// </summary>
    private readonly Regex hasMinimum8Chars = new Regex(".{8,}");
    private readonly Regex hasNumber = new Regex("[0-9]+");
    private readonly Regex hasUpperChar = new Regex("[A-Z]+");

    public (bool isValid, string[] userMessages) IsValid(string password)
    {
        List<string> messages = new();
        // A null password is treated as empty, so it fails all three rules and returns three
        // messages.
        if (password == null)
        {
            password = string.Empty;
        }

        //validate the length
        if (!hasMinimum8Chars.IsMatch(password))
        {
            messages.Add("Length must be greater than 8 characters");
        }

        //validate for numbers
        if (!hasNumber.IsMatch(password))
        {
            messages.Add("Passowrd must contain numbers");
        }

        //validae for captital letters
        if (!hasUpperChar.IsMatch(password))
        {
            messages.Add("Password must container capital letters");
        }

        return (messages.Count == 0, messages.ToArray());
    }
}

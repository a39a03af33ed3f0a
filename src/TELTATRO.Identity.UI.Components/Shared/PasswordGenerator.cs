/*
 * Builds random passwords by drawing each character independently from a fixed alphabet, with
 * indexes taken from the cryptographic random number generator.
 */
using System.Security.Cryptography;

namespace TELTATRO.Identity.UI.Components.Shared;

public class PasswordGenerator
{
	private const string _allowedPasswordChars = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789~!@#$%^&*()+-=[]|}{;:?";
	private const int _defaultPasswordLength = 20;

	public string WithLength(int length)
	{
		// Zero or negative lengths fall back to 20, so WithLength(0) returns 20 characters.
		if (length < 1)
		{
			length = _defaultPasswordLength;
		}

		var password = new string(Enumerable.Repeat(_allowedPasswordChars, length)
			.Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
		return password;
	}
}

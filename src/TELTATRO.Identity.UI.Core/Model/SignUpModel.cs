/*
 * Holds sign-up form input and checks it. Setting Name parses it with NameParser's HumanName and
 * overwrites FirstName and LastName, whose private setters make Name their only source. The
 * constructor fixes the tenant and defaults the username type to email. Each validator call builds
 * a new validator or evaluator, and the phone and email checks pass whenever the other username
 * type is selected.
 */
using TELTATRO.Identity.UI.Core.Validators;
using NameParser;

namespace TELTATRO.Identity.UI.Core.Model
{
    public class SignUpModel
    {
        private string _name;

        public string Id { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public UsernameType UsernameType { get; set; }
        public string TenantCode { get; set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;

                var parsedName = new HumanName(value);

                FirstName = parsedName.First;
                LastName = parsedName.Last;
            }
        }
        public string GoogleCaptchaToken { get; set; }

        public SignUpModel(string tenantCode)
        {
            UsernameType = UsernameType.Email; //by default username is email
            TenantCode = tenantCode;
        }

        #region Validators

        /// <summary>
        /// Splits on single spaces, so the first two pieces must each exceed one character: "Ab Cd"
        /// passes and "A Bcd" fails, and a doubled or leading space leaves an empty piece, which
        /// also fails.
        /// </summary>
        public bool IsValidFullName() =>
            !string.IsNullOrWhiteSpace(Name) &&
            Name.Length > 3 &&
            Name.Contains(' ') &&
            Name.Split(" ")[0].Trim().Length > 1 &&
            Name.Split(" ")[1].Trim().Length > 1;

        /// <summary>
        /// Passes only with more than six characters, so at least seven, whenever phone is the
        /// username type.
        /// </summary>
        public bool IsValidPhone() => UsernameType != UsernameType.Phone ||
                                      (!string.IsNullOrWhiteSpace(Phone) && Phone.Length > 6);

        public bool IsValidEmail() => UsernameType != UsernameType.Email || new BasicEmailValidator().IsValid(Email).isValid;
        public bool IsValidPassword() => new BasicPasswordValidator().IsValid(Password).isValid;
        public string[] GetPasswordValidationErrors() => new BasicPasswordValidator().IsValid(Password).userMessages;
        public (int, string) EvaluatePasswordStrength() => new PasswordStrengthEvaluator().Evaluate(Password);

        #endregion
    }

    public enum UsernameType
    {
        Email,
        Phone
    }
}

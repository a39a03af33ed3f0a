/*
 * Unit tests of the identity rules that need no host: profile extraction from OpenID claims, the
 * tenant code rule of Core and of UI Core, password validation and strength, sign-up model checks,
 * the sign-up command and additional user fields. Each theory row pairs an input with the exact
 * result the rule must give.
 */
using Claim = System.Security.Claims.Claim;
using TELTATRO.Common.Tenancy;
using TELTATRO.Identity.Core.Helpers;
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Identity.DataAccess.Validators;
using CoreRule = TELTATRO.Identity.Core.TenantCodeRuleBuilder;
using UiRule = TELTATRO.Identity.UI.Core.Services.TenantCodeRuleBuilder;

namespace Security.Tests;

public class RulesTests
{
    [Fact]
    public void OpenIdClaimsGiveTheProfileAndAbsentOnesGiveNull()
    {
        // The address claim is a JSON object whose fields fill the street, locality, region,
        // postal code and country.
        var profile = OpenIdClaimHelpers.ExtractProfileInfo(
        [
            new Claim("name", "Ann Lee"), new Claim("website", "https://ann.example.com"), new Claim("profile", "https://ann.example.com/me"),
            new Claim("address", """{"street_address":"1 Main St","locality":"Oslo","region":"Oslo","postal_code":"0150","country":"NO"}""")
        ]);
        Assert.Equal(("Ann Lee", "https://ann.example.com", "https://ann.example.com/me", "1 Main St", "Oslo", "Oslo", "0150", "NO"),
            (profile.FullName, profile.Website, profile.Profile, profile.StreetAddress, profile.Locality, profile.Region, profile.PostalCode, profile.Country));

        // Missing claims and missing address fields give null rather than throwing, and an empty
        // claim list also gives null.
        var partial = OpenIdClaimHelpers.ExtractProfileInfo([new Claim("address", """{"country":"NO"}""")]);
        Assert.Equal((null, null, "NO"), (partial.FullName, partial.Locality, partial.Country));
        Assert.Null(OpenIdClaimHelpers.ExtractProfileInfo([]).StreetAddress);
    }

    [Fact]
    public void TenantCodeRulesOfCoreAndUiCore()
    {
        // Core gives parent:code when a parent is given and code:* when it is not. UI Core does
        // the same for a tenant with subtenants, but a tenant without any, whether the array is
        // null or empty, gives just its code.
        Tenant parent = new() { Code = "P" }, leaf = new() { Code = "T" }, withSubs = new() { Code = "T", SubtenantCodes = ["S"] };
        Assert.Equal(("P:T", "T:*"), (CoreRule.BuildTenantCodeRule(leaf, parent), CoreRule.BuildTenantCodeRule(leaf, null)));
        Assert.Equal(("P:T", "T:*", "T", "T"), (UiRule.BuildTenantCodeRule(withSubs, parent), UiRule.BuildTenantCodeRule(withSubs, null),
            UiRule.BuildTenantCodeRule(leaf, null), UiRule.BuildTenantCodeRule(new Tenant { Code = "T", SubtenantCodes = [] }, null)));
    }

    /// <summary>
    /// Errors are joined by | in a fixed order: length, digits, capitals. A null password fails all
    /// three, an all-lower-case one fails only capitals, and Abcdefg1, at eight characters, passes.
    /// The messages are matched exactly as the validator writes them.
    /// </summary>
    [Theory]
    [InlineData("Abcdefg1", "")]
    [InlineData("abcdefg1", "Password must container capital letters")]
    [InlineData("ABCDEFGH", "Passowrd must contain numbers")]
    [InlineData("Abc1", "Length must be greater than 8 characters")]
    [InlineData(null, "Length must be greater than 8 characters|Passowrd must contain numbers|Password must container capital letters")]
    public void PasswordRulesListEveryFailure(string password, string errors)
    {
        var (valid, found) = new BasicPasswordValidator().IsValid(password);
        Assert.Equal((errors == "", errors), (valid, string.Join("|", found)));
        // ChangePasswordModel must agree with BasicPasswordValidator on both the verdict and the
        // messages.
        var model = new ChangePasswordModel { NewPassword = password };
        Assert.Equal((valid, errors), (model.IsValidPassword(), string.Join("|", model.GetPasswordValidationErrors())));
    }

    [Fact]
    public void PasswordStrengthIsRatedFromWeakToVeryStrong()
    {
        // The score runs from 0 (Weak) to 4 (Very strong), and SignUpModel exposes that rating for
        // its own Password.
        Assert.Equal((0, "Weak"), new PasswordStrengthEvaluator().Evaluate("password"));
        Assert.Equal((4, "Very strong"), new SignUpModel("T1") { Password = "correct-Horse-battery-staple-97" }.EvaluatePasswordStrength());
    }

    /// <summary>
    /// The name must be exactly two words of at least two letters each, with a single space between
    /// them. 'A Bob' has a one-letter word and 'Ann  Lee' a double space, so both fail.
    /// </summary>
    [Theory]
    [InlineData("Al Bo", true)]
    [InlineData("A Bob", false)]
    [InlineData("Ann", false)]
    [InlineData("Ann  Lee", false)]
    [InlineData(null, false)]
    public void FullNameNeedsTwoWordsOfTwoLettersOrMore(string name, bool valid) =>
        Assert.Equal(valid, new SignUpModel("T1") { Name = name }.IsValidFullName());

    [Fact]
    public void SignUpModelSplitsTheNameAndChecksOnlyTheChosenUserName()
    {
        // With three words, FirstName takes the first and LastName the last, so Mary is dropped.
        // The default username type is Email.
        var model = new SignUpModel("T1") { Name = "Ann Mary Lee", Email = "ann@example.com", Phone = "123456", Password = "Abcdefg1" };
        Assert.Equal(("Ann", "Lee", "T1", UsernameType.Email), (model.FirstName, model.LastName, model.TenantCode, model.UsernameType));
        // The kind of username not chosen always reports valid. Under Phone, six digits fail and
        // seven pass.
        Assert.Equal((false, true, true), (model.IsValidEmail(), model.IsValidPhone(), model.IsValidPassword()));

        model.UsernameType = UsernameType.Phone;
        Assert.Equal((true, false), (model.IsValidEmail(), model.IsValidPhone()));
        model.Phone = "1234567";
        Assert.True(model.IsValidPhone());
        // A password missing only a digit yields that single message.
        Assert.Equal("Passowrd must contain numbers", new SignUpModel("T1") { Password = "Abcdefgh" }.GetPasswordValidationErrors().Single());
    }

    [Theory]
    [InlineData(UsernameType.Email, "ann@example.com")]
    [InlineData(UsernameType.Phone, "5551234567")]
    public void SignUpCommandTakesTheChosenUserNameAndStartsUnconfirmed(UsernameType type, string userName)
    {
        // Username follows UsernameType, while email and phone are both copied either way. The
        // password also fills ConfirmPassword, and both confirmation flags start false.
        var model = new SignUpModel("T1") { Name = "Ann Lee", Email = "ann@example.com", Phone = "5551234567", Password = "Abcdefg1", UsernameType = type };
        var command = new SignUpCommand(model, ["r1"]);
        Assert.Equal((userName, "Ann", "Lee", "ann@example.com", "5551234567", "Abcdefg1", "Abcdefg1", "T1", false, false),
            (command.Username, command.FirstName, command.LastName, command.Email, command.PhoneNumber, command.Password, command.ConfirmPassword,
                command.TenantCode, command.EmailConfirmed, command.PhoneNumberConfirmed));
        Assert.Equal(["r1"], command.Roles);
    }

    [Fact]
    public void AdditionalFieldsAreAFreshCopyOfWhatWasAdded()
    {
        // AddAdditionalField returns the record, so calls chain, and the order of addition is
        // kept.
        var record = new UserRecord().AddAdditionalField("Tenant", "T1").AddAdditionalField("Score", 3);
        var fields = (IDictionary<string, object>)record.AdditionalFields;
        Assert.Equal([new("Tenant", "T1"), new("Score", 3)], fields);

        // Writing into the dictionary that was read does not change the record, since each read
        // gives a new copy. Adding a key that already exists throws ArgumentException.
        fields["Extra"] = 1;
        Assert.Equal(2, ((IDictionary<string, object>)record.AdditionalFields).Count);
        Assert.Throws<ArgumentException>(() => record.AddAdditionalField("Tenant", "T2"));
    }
}

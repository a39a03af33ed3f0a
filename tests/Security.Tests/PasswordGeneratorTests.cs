using TELTATRO.Identity.UI.Components.Shared;

namespace Security.Tests;

public class PasswordGeneratorTests
{
    [Fact]
    public void NonPositiveLengthFallsBackToTwentyCharacters()
    {
        Assert.Equal(20, new PasswordGenerator().WithLength(0).Length);
    }
}

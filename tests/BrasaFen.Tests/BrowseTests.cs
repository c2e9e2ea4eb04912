using Bunit;
using Xunit;

namespace BrasaFen.Tests;

/// <summary>
/// The Browse page's rules (Pages/Index): filters, order, search, paging and labels.
/// </summary>
public class BrowseTests : AppTest
{
    [Fact]
    public void LanguageTibetan_MatchesTheTibetanSubset()
    {
        var app = Browse();

        app.FindAll("a.dropdown-item").Single(a => a.TextContent == "Tibetan").Click();

        app.WaitForAssertion(() => Assert.Equal("1 family", Families(app)));
    }
}

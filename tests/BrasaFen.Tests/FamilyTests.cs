using Bunit;
using Xunit;

namespace BrasaFen.Tests;

/// <summary>
/// The family page (Pages/FontFamily): what it loads, and what it picks.
/// </summary>
public class FamilyTests : AppTest
{
    private static string FirstStyleRow(IRenderedComponent<BrasaFen.Client.App> app) => app.Find("div.font-display-group span").TextContent;

    [Fact]
    public void OpeningAFamily_LeavesTheCataloguePagesShareAsItCame()
    {
        var app = Browse();
        Navigate("/family/aleo");
        app.WaitForAssertion(() => Assert.Equal("Italic 300", FirstStyleRow(app)));

        Navigate("/");
        app.WaitForAssertion(() => Assert.Equal("26 families", Families(app)));
        app.FindAll("div.sidebar-card")[1].Click();
        app.WaitForAssertion(() => Assert.Equal("2 families", Families(app)));

        Navigate("/family/aleo");
        app.WaitForAssertion(() => Assert.Equal("Italic 300", FirstStyleRow(app)));
    }
}

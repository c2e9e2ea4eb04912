/*
 * Drives the family page through the whole app. It covers an unknown family id, a family whose
 * attribution request gets a 404, picking variants, and coming back to a family after Browse has
 * been filtered.
 */
using Bunit;
using BrasaFen.Client;
using Xunit;

namespace BrasaFen.Tests;

/// <summary>
/// The family page's rules (Pages/FontFamily): what it loads, and what it picks.
/// </summary>
public class FamilyTests : AppTest
{
    /// <summary>
    /// Gives the first style label among the previews; for Aleo it is Italic 300.
    /// </summary>
    private static string FirstStyleRow(IRenderedComponent<App> app) => app.Find("div.font-display-group span").TextContent;

    [Fact]
    public void FetchData_ShowsTheNotFoundViewForAnUnknownFamily()
    {
        var app = Open("/family/no-such-family");

        app.WaitForAssertion(() => Assert.Equal("404", app.Find("div.not-found-container h1").TextContent));
        Assert.Contains("<title>404 |", app.Markup);
    }

    [Fact]
    public void FetchData_SaysNAWhenTheAttributionFails()
    {
        // AppTest answers getAttribution with 404 for every family but aleo, so Lato's page falls
        // back to its no-licence text.
        var app = Open("/family/lato");

        app.WaitForAssertion(() => Assert.Equal("N/A", app.Find("a.license-url").TextContent));
        Assert.Equal("#", app.Find("a.license-url").GetAttribute("href"));
        Assert.Contains("No license information found.", app.Find("p.license-paragraph").TextContent);
    }

    [Fact]
    public void AddFont_OpensTheFontsSidebarOnTheFirstPickOnly()
    {
        var app = OpenAleo();

        Click(app, "a.add-btn");
        Click(app, "div.sidebar h3.close-btn");
        // The second pick comes after the sidebar was closed and must not open it again.
        Act(app, () => app.FindAll("a.add-btn")[1].Click());

        Assert.DoesNotContain("slideInRight", app.Find("div.sidebar").ClassName);
        // The first two previews are now picked, while the third still offers Add variant.
        Assert.Equal(new[] { "Remove", "Remove", "Add variant" }, app.FindAll("a.add-btn").Take(3).Select(a => a.TextContent));
    }

    [Fact]
    public void OpeningAFamily_LeavesTheCataloguePagesShareAsItCame()
    {
        var app = OpenAleo();
        Assert.Equal("Italic 300", FirstStyleRow(app));

        // Browse and the family page read the same catalogue entries. After Serif filtering and a
        // return, Aleo's first row must still be Italic 300.
        Navigate("/");
        app.WaitForAssertion(() => Assert.Equal("26 families", Families(app)));
        Click(app, "div.sidebar-card", "Serif");
        app.WaitForAssertion(() => Assert.Equal("2 families", Families(app)));

        Navigate("/family/aleo");
        app.WaitForAssertion(() => Assert.Equal("Italic 300", FirstStyleRow(app)));
    }
}

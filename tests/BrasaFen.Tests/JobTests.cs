using Bunit;
using Xunit;

namespace BrasaFen.Tests;

/// <summary>
/// One test for each job of the app, driven as a user drives it.
/// </summary>
public class JobTests : AppTest
{
    [Fact]
    public void Start_RendersLayoutBrowsePageAndFooter()
    {
        var app = Open("/");

        app.WaitForAssertion(() => Assert.Contains("26 families", app.Find("p.families").TextContent));
        Assert.Equal("Browse Fonts", app.Find("li.nav-item.selected").TextContent);
        Assert.NotNull(app.Find("div.sidebar h3"));
        Assert.Equal(3, app.FindAll("footer a.nav-link").Count);
    }
}

/*
 * Drives each job of the app through its markup: starting up, browsing and paging cards,
 * searching, the filter and sort controls, sample text and size, the family page, picking variants
 * and their CSS, dark mode across a reload, the About and FAQ accordions, unknown routes and the
 * navbar. Actions go through AppTest's Click, Type, Slide and Act. WaitForAssertion covers changes
 * that arrive after a debounce or a request.
 */
using Bunit;
using BrasaFen.Client;
using BrasaFen.Services;
using Microsoft.Extensions.DependencyInjection;
using Sve.Blazor.InfiniteScroll.Components;
using Xunit;

namespace BrasaFen.Tests;

/// <summary>
/// One test for each job of the app, driven as a user drives it.
/// </summary>
public class JobTests : AppTest
{
    /// <summary>
    /// Gives the names on the rendered cards, in page order.
    /// </summary>
    private static string[] CardNames(IRenderedComponent<App> app) => app.FindAll("div.font-card h3").Select(h => h.TextContent).ToArray();

    private static string FirstDemoText(IRenderedComponent<App> app) => app.Find("span.demo-text").TextContent;

    private void ScrollToEnd(IRenderedComponent<App> app)
    {
        // TargetReached is called on the renderer's thread, as the browser-side observer would
        // call it when the list's end comes into view.
        var scroll = app.FindComponent<InfiniteScroll>();
        scroll.InvokeAsync(() => scroll.Instance.TargetReached()).GetAwaiter().GetResult();
    }

    [Fact]
    public void Start_RendersLayoutBrowsePageAndFooter()
    {
        // Open is used rather than Browse because the catalogue's arrival is itself under test.
        var app = Open("/");

        app.WaitForAssertion(() => Assert.Contains("26 families", app.Find("p.families").TextContent));
        Assert.Equal("Browse Fonts", app.Find("li.nav-item.selected").TextContent);
        Assert.NotNull(app.Find("div.sidebar h3"));
        // The footer holds three links.
        Assert.Equal(3, app.FindAll("footer a.nav-link").Count);
    }

    [Fact]
    public void Browse_ShowsTheFirstCardsThenMoreAtTheEndOfTheList()
    {
        var app = Browse();

        // After Browse, the first end-of-list signal brings the cards to 18 and the second to 24.
        ScrollToEnd(app);
        app.WaitForAssertion(() => Assert.Equal(18, CardNames(app).Length));
        var card = app.Find("a.card-link");
        Assert.Equal("/family/aleo", card.GetAttribute("href"));
        Assert.Equal("Aleo", card.QuerySelector("h3")!.TextContent);
        Assert.Equal("6 styles", card.QuerySelector(".styles")!.TextContent);
        // Cards start at 30px with the default sample text, trailing period included.
        Assert.Equal("font-size: 30px;", card.QuerySelector(".demo-text")!.GetAttribute("style"));
        Assert.Equal("The quick brown fox jumps over the lazy dog.", card.QuerySelector(".demo-text")!.TextContent);
        // Each shown card loads its own family stylesheet, keyed by the lower-case family id, so
        // 18 cards give 18 links.
        Assert.EndsWith("/css?family=aleo&display=fallback", app.Find("link[rel=stylesheet]").GetAttribute("href"));
        Assert.Equal(18, app.FindAll("link[rel=stylesheet]").Count);

        ScrollToEnd(app);
        app.WaitForAssertion(() => Assert.Equal(24, CardNames(app).Length));
    }

    [Fact]
    public void Search_MatchesNamesWhateverTheirCaseAndSaysWhenNothingDoes()
    {
        var app = Browse();

        // The upper-case LOB still finds Lobster, because the search ignores case.
        Type(app, "input[placeholder='Search...']", "LOB");
        app.WaitForAssertion(() => Assert.Equal(new[] { "Lobster" }, CardNames(app)));
        Assert.Equal("1 family", Families(app));

        // A search with no match shows 0 families and the empty-list message.
        Type(app, "input[placeholder='Search...']", "nothing like it");
        app.WaitForAssertion(() => Assert.Equal("0 families", Families(app)));
        Assert.Contains("No fonts found.", app.Markup);
    }

    [Fact]
    public void FiltersSidebar_OpensFiltersByCategoryStylesAndLanguageAndCloses()
    {
        // A fresh ListArrives holds the list response back, so the page can be checked while it
        // loads. The filter arrow buttons stay disabled until SetResult releases the list.
        ListArrives = new();
        var app = Open("/");
        // The second sidebar in the markup is the filters panel; the first is the Fonts sidebar.
        var filters = () => app.FindAll("div.sidebar")[1];
        Assert.All(app.FindAll("button.right-arrow"), b => Assert.True(b.HasAttribute("disabled")));
        ListArrives.SetResult();
        app.WaitForAssertion(() => Assert.Equal("26 families", Families(app)));

        Click(app, "button[aria-label='Toggle Filters']");
        Assert.Contains("animate__slideInRight", filters().ClassName);

        // Display leaves only Lobster and marks its card as selected; All then clears the
        // category.
        Click(app, "div.sidebar-card", "Display");
        app.WaitForAssertion(() => Assert.Equal(new[] { "Lobster" }, CardNames(app)));
        Assert.Contains("selected-card", app.FindAll("div.sidebar-card").Single(c => c.TextContent == "Display").ClassName);
        Click(app, "div.sidebar-card", "All");

        // Slider value 4 keeps Aleo (6 styles) and Fira Code (5 styles), and the subheader reads ≥
        // 5. Value 0 brings all 26 back.
        Slide(app, "input.style-slider", "4");
        app.WaitForAssertion(() => Assert.Equal("2 families", Families(app)));
        Assert.Equal("# of Styles (≥ 5)", app.Find("div.sidebar p.subheader").TextContent);
        Slide(app, "input.style-slider", "0");
        app.WaitForAssertion(() => Assert.Equal("26 families", Families(app)));

        // The language dropdown opens with d-block. Greek leaves Fira Code, the only family with
        // that subset, shows Greek on the button and closes the menu.
        Click(app, "div.sidebar button.btn-drop");
        Assert.Contains("d-block", app.Find("div.sidebar div.dropdown-menu").ClassName);
        Click(app, "div.sidebar a.dropdown-item", "Greek");
        app.WaitForAssertion(() => Assert.Equal(new[] { "Fira Code" }, CardNames(app)));
        Assert.Equal("Greek", app.Find("div.sidebar button.sidebar-dropdown").TextContent);
        Assert.DoesNotContain("d-block", app.Find("div.sidebar div.dropdown-menu").ClassName);

        // The close button is found inside the filters panel, since Click would take the first
        // h3.close-btn, which may sit in the Fonts sidebar.
        Act(app, () => filters().QuerySelector("h3.close-btn")!.Click());
        Assert.Contains("animate__slideOutRight", filters().ClassName);
    }

    [Fact]
    public void SortAndDisplay_OrderTheCardsAndLayThemOutAsGridOrList()
    {
        // The held list keeps the sorting buttons disabled until the catalogue arrives.
        ListArrives = new();
        var app = Open("/");
        Assert.All(app.FindAll("button[aria-label='Sorting Options']"), b => Assert.True(b.HasAttribute("disabled")));
        ListArrives.SetResult();
        app.WaitForAssertion(() => Assert.Equal("26 families", Families(app)));

        Click(app, "button[aria-label='Sorting Options']");
        // The page has more than one Descending item, and each one's parent must be shown.
        Assert.All(app.FindAll("a.dropdown-item").Where(a => a.TextContent == "Descending"), a => Assert.Contains("d-block", a.ParentElement!.ClassName));
        // Descending puts Filler 20 first and shortens the button label to Desc.
        Click(app, "a.dropdown-item", "Descending");
        app.WaitForAssertion(() => Assert.Equal("Filler 20", CardNames(app)[0]));
        Assert.Equal("Desc.", app.Find("button.main-input.sort-input").TextContent);

        // The second sorting control is reached by index, and its Ascending item is the last one
        // in the markup; its input then shows Ascending.
        Act(app, () => app.FindAll("button[aria-label='Sorting Options']")[1].Click());
        Act(app, () => app.FindAll("a.dropdown-item").Last(a => a.TextContent == "Ascending").Click());
        app.WaitForAssertion(() => Assert.Equal("Aleo", CardNames(app)[0]));
        Assert.Equal("Ascending", app.Find("input.sort-input").GetAttribute("value"));

        // The second btn-custom lays the cards out as a list (col-md-12) and the first as a grid
        // (col-md-4).
        Act(app, () => app.FindAll("button.btn-custom")[1].Click());
        Assert.All(app.FindAll("a.card-link"), a => Assert.Contains("col-md-12", a.ParentElement!.ClassName));
        Click(app, "button.btn-custom");
        Assert.All(app.FindAll("a.card-link"), a => Assert.Contains("col-md-4", a.ParentElement!.ClassName));
    }

    [Fact]
    public void SampleText_TypedOrPickedShowsOnTheCardsAtTheChosenSizeAndIsKept()
    {
        var app = Browse();
        // The end-of-list signal makes the cards render, so their demo text can be read.
        ScrollToEnd(app);

        // Typed text reaches the cards after a wait and is saved as CurrText; SavedData decodes
        // the stored JSON string.
        Type(app, "input[placeholder='The quick brown...']", "Hamburgefonstiv");
        app.WaitForAssertion(() => Assert.Equal("Hamburgefonstiv", FirstDemoText(app)));
        Assert.Equal("Hamburgefonstiv", SavedData().CurrText);

        Click(app, "button[aria-label='Sample Texts']");
        // A picked sample text shows at once with no wait. It also fills the input and is saved.
        Click(app, "a.dropdown-item", "ZYXWVUTSRQPONMLKJIHGFEDCBA");
        Assert.Equal("ZYXWVUTSRQPONMLKJIHGFEDCBA", FirstDemoText(app));
        Assert.Equal("ZYXWVUTSRQPONMLKJIHGFEDCBA", app.Find("input[placeholder='The quick brown...']").GetAttribute("value"));
        Assert.Equal("ZYXWVUTSRQPONMLKJIHGFEDCBA", SavedData().CurrText);

        // The size slider, the range starting at 15, sets the demo size to 20px and the button
        // label to 20 px.
        Slide(app, "input[type=range][min='15']", "20");
        Assert.Equal("font-size: 20px;", app.Find("span.demo-text").GetAttribute("style"));
        Assert.Equal("20 px", app.Find("button.btn-font-size").TextContent);
    }

    [Fact]
    public void FamilyPage_ShowsTheFamilyItsLicenceAndOnePreviewPerStyleAndWeight()
    {
        var app = OpenAleo();

        Assert.Equal("Aleo", app.Find("h1").TextContent);
        Assert.Equal("Serif", app.Find("div.family h3").TextContent);
        Assert.Equal("6 styles", app.Find("div.styles").TextContent);
        var links = app.FindAll("p.license-paragraph a.license-url");
        Assert.Equal(("SIL Open Font License, 1.1", "https://example.com/ofl"), (links[0].TextContent, links[0].GetAttribute("href")));
        Assert.Equal("https://example.com/aleo", links[1].GetAttribute("href"));
        // Aleo's 3 weights × 2 styles give six previews, italics first, each group in ascending
        // weight.
        Assert.Equal(new[] { "Italic 300", "Italic 400", "Italic 700", "Normal 300", "Normal 400", "Normal 700" },
            app.FindAll("div.font-display-group div span").Select(s => s.TextContent));
        // The page's stylesheet asks for the same six variants in the same order, with italics
        // marked by i.
        Assert.Equal($"{Cdn}/css?family=aleo:300i,400i,700i,300,400,700", app.Find("link[rel=stylesheet]").GetAttribute("href"));

        Type(app, "input.custom-input", "Hamburgefonstiv");
        // Typed preview text shows only after a debounce, so the wait is raised to three seconds.
        app.WaitForAssertion(() => Assert.Equal("Hamburgefonstiv", app.Find("div.font-display-group > span").TextContent), TimeSpan.FromSeconds(3));
        // Reset brings back the page's own sample text, which has no trailing period.
        Click(app, "a.reset-link");
        Assert.Equal("The quick brown fox jumps over the lazy dog", app.Find("div.font-display-group > span").TextContent);
        Assert.Equal("The quick brown fox jumps over the lazy dog", app.Find("input.custom-input").GetAttribute("value"));

        Slide(app, "input.family-slider", "20");
        Assert.Contains("font-size: 20px;", app.Find("div.font-display-group > span").GetAttribute("style"));

        // Text typed just before leaving must not reach the shared Data. CurrText still holds the
        // reset text, not Left behind.
        Type(app, "input.custom-input", "Left behind");
        Navigate("/");
        Thread.Sleep(500); // past the page's 300 ms debounce
        Assert.Equal("The quick brown fox jumps over the lazy dog", Services.GetRequiredService<Data>().CurrText);
    }

    [Fact]
    public void Selection_AddsAndRemovesVariantsAndGivesTheirCss()
    {
        var app = OpenAleo();

        // The first add button picks italic 300, turns into Remove and slides the Fonts sidebar
        // in, headed by Embed CSS and the family.
        Click(app, "a.add-btn");
        Assert.Equal("Remove", app.FindAll("a.add-btn")[0].TextContent);
        Assert.Contains("animate__slideInRight", app.Find("div.sidebar").ClassName);
        Assert.Equal(new[] { "Embed CSS", "Aleo" }, app.FindAll("div.sidebar div.font-group > p").Select(p => p.TextContent));
        Assert.Equal("300 (italic)", app.Find("div.sidebar div.font-list div.font-group div.d-flex div").TextContent);
        // The embed code defaults to an @import of the picked variant, and the second block names
        // the family with its category as fallback.
        Assert.Equal($"@import url({Cdn}/css?family=aleo:300i);", app.FindAll("div.sidebar pre")[0].TextContent);
        Assert.Equal("font-family: 'Aleo', serif;\n", app.FindAll("div.sidebar pre")[1].TextContent);

        // switch-url changes the embed code to a preconnect plus a stylesheet link tag.
        Click(app, "a.switch-url");
        Assert.Equal($"<link rel=\"preconnect\" href=\"{Cdn}\">\n<link href=\"{Cdn}/css?family=aleo:300i\" rel=\"stylesheet\" />",
            app.FindAll("div.sidebar pre")[0].TextContent);

        // Removing the only pick empties the sidebar's font groups.
        Click(app, "a.add-btn");
        Assert.Equal("Add variant", app.FindAll("a.add-btn")[0].TextContent);
        Assert.Empty(app.FindAll("div.sidebar div.font-group > p"));
    }

    [Fact]
    public void DarkMode_TogglesFromBothPlacesAndTheChoicesSurviveAReload()
    {
        var app = Browse();
        // This selection is set straight on the shared Data. The reload below shows that a later
        // preferences save writes it out.
        Services.GetService<BrasaFen.Services.Data>()!.SelectedVariants["Lato"] = new() { "700" };
        Click(app, "button[aria-label='Sample Texts']");
        Click(app, "a.dropdown-item", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");

        // The desktop and mobile toggles flip the same theme; the third click leaves dark mode on
        // before the reload.
        Click(app, "li.d-md-block a.dark-toggle");
        Assert.Contains("dark-theme", app.Find("div.main-content").ClassName);
        Click(app, "a.navbar-toggler.dark-toggle");
        Assert.DoesNotContain("dark-theme", app.Find("div.main-content").ClassName);
        Click(app, "a.navbar-toggler.dark-toggle");

        using var reloaded = Reload(SavedPreferences());
        var again = reloaded.Browse();
        Assert.Contains("dark-theme", again.Find("div.main-content").ClassName);
        Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXYZ", again.Find("input[placeholder='The quick brown...']").GetAttribute("value"));
        // Lato's pick comes back, and its rule names its sans-serif category.
        Assert.Equal("font-family: 'Lato', sans-serif;\n", again.FindAll("div.sidebar pre")[1].TextContent);
    }

    [Theory]
    [InlineData("/about", 3)]
    [InlineData("/faq", 6)]
    public void AboutAndFaq_HandTheirAccordionsToPageLoadedWithTheFirstQuestionOpen(string route, int questions)
    {
        var app = Open(route);

        // PageLoaded is recorded by the loose JS interop once the page has set up its accordion.
        app.WaitForAssertion(() => JSInterop.VerifyInvoke("PageLoaded"));
        var titles = app.FindAll("div.expand-title[data-toggle=collapse]");
        Assert.Equal(questions, titles.Count);
        foreach (var title in titles)
        {
            // Each question's data-target points to its answer, which belongs to #accordion. Only
            // the first answer carries show, and every later title carries collapsed.
            var answer = app.Find(title.GetAttribute("data-target")!);
            Assert.Equal("#accordion", answer.GetAttribute("data-parent"));
            Assert.Equal(title == titles[0], answer.ClassList.Contains("show"));
            Assert.Equal(title != titles[0], title.ClassList.Contains("collapsed"));
        }
    }

    [Fact]
    public void UnknownRoute_ShowsTheNotFoundPageInTheLayout()
    {
        // An unknown route still renders inside the layout, navbar included, with a 404 title.
        var app = Open("/no/such/page");

        Assert.Contains("<title>404 |", app.Markup);
        Assert.Equal("404", app.Find("div.not-found-container h1").TextContent);
        Assert.NotNull(app.Find("nav.navbar"));
    }

    [Fact]
    public void Navbar_MarksTheCurrentPageTogglesTheMobileMenuAndTheFooterFollowsDarkMode()
    {
        var app = Open("/faq");

        // Only the current page's nav item is marked, and navigating moves the mark.
        Assert.Equal(new[] { "FAQ" }, app.FindAll("li.nav-item.selected").Select(li => li.TextContent));
        Navigate("/about");
        app.WaitForAssertion(() => Assert.Equal(new[] { "About" }, app.FindAll("li.nav-item.selected").Select(li => li.TextContent)));

        // The mobile toggle shows the menu with d-block, and following a link hides it again.
        Click(app, "button[aria-label='Navbar Toggle']");
        Assert.Contains("d-block", app.Find("#navbarSupportedContent").ClassName);
        Click(app, "nav a.nav-link", "FAQ");
        Assert.DoesNotContain("d-block", app.Find("#navbarSupportedContent").ClassName);

        // The footer starts light and turns dark with the theme.
        Assert.Contains("bg-light", app.Find("footer").ClassName);
        Click(app, "li.d-md-block a.dark-toggle");
        Assert.Contains("bg-dark", app.Find("footer").ClassName);
    }
}

/*
 * Tests the Browse page's filter, order, search, paging and subset-label rules. Each test sets
 * Index's state directly on the renderer's thread and reads the families it then holds in
 * InfiniteVariants. Except for the label test, every test first loads AppTest's 26-family
 * catalogue through Browse.
 */
using Bunit;
using BrasaFen.Client;
using Sve.Blazor.InfiniteScroll.Components;
using Xunit;
using Index = BrasaFen.Client.Pages.Index;

namespace BrasaFen.Tests;

/// <summary>
/// The Browse page's rules (Pages/Index): filters, order, search, paging and labels.
/// </summary>
public class BrowseTests : AppTest
{
    /// <summary>
    /// Gives the family names in the order the page now holds them, taken from Item2 of each entry.
    /// </summary>
    private static string[] Shown(Index page) => page.InfiniteVariants.Select(v => v.Item2.FamilyName!).ToArray();

    /// <summary>
    /// Sets the page's filter state as its controls do, then filters again.
    /// </summary>
    private static string[] Filter(IRenderedComponent<App> app, Action<Index> set)
    {
        var page = app.FindComponent<Index>().Instance;
        // Setting the state and calling ApplyFilter in one InvokeAsync keeps a render from a timer
        // or a request from landing between the two steps.
        app.InvokeAsync(() =>
        {
            set(page);
            return page.ApplyFilter();
        }).GetAwaiter().GetResult();
        return Shown(page);
    }

    [Fact]
    public void ApplyFilter_NarrowsByCategoryStylesAndLanguageOrdersAndSearchesOnTop()
    {
        var app = Browse();
        // The +1 turns the subset's index in Languages into its LanguageValue; 0 is used below as
        // the reset value.
        var latinExt = app.FindComponent<Index>().Instance.Languages.IndexOf("latin-ext") + 1;

        // Category 1 keeps the two serif families in ascending order. Later Filter calls keep the
        // earlier settings, so the conditions stack.
        Assert.Equal(new[] { "Aleo", "Noto Serif Tibetan" }, Filter(app, p => p.CategoryValue = 1));
        Assert.Equal(new[] { "Noto Serif Tibetan", "Aleo" }, Filter(app, p => p.OrderBy = true));
        // TotalStyles n keeps families with more than n styles. Aleo has 3 weights × 2 styles = 6,
        // while Noto Serif Tibetan has 1 and drops out.
        Assert.Equal(new[] { "Aleo" }, Filter(app, p => p.TotalStyles = 1));
        Assert.Equal(new[] { "Aleo" }, Filter(app, p => p.LanguageValue = latinExt));
        // Searching for filler on top of the serif filters finds nothing, so the search narrows
        // the filtered list rather than replacing it.
        Assert.Empty(Filter(app, p => p.SearchValue = "filler"));

        Assert.Equal(new[] { "Aleo", "Fira Code" }, Filter(app, p => (p.CategoryValue, p.TotalStyles, p.LanguageValue, p.OrderBy, p.SearchValue) = (0, 4, 0, false, "")));
        Assert.Equal(new[] { "Aleo" }, Filter(app, p => p.TotalStyles = 5));
        // Category 2 with the upper-case search FILLER 1 keeps Filler 10 to Filler 19, listed
        // descending. Filler 01 to 09 don't contain "filler 1".
        Assert.Equal(new[] { "Filler 19", "Filler 18", "Filler 17", "Filler 16", "Filler 15", "Filler 14", "Filler 13", "Filler 12", "Filler 11", "Filler 10" },
            Filter(app, p => (p.CategoryValue, p.TotalStyles, p.OrderBy, p.SearchValue) = (2, 0, true, "FILLER 1")));
        Assert.Equal("10 families", Families(app));
    }

    [Fact]
    public void TakeMore_GivesEighteenThenSixThenWhatIsLeft()
    {
        var app = Browse();
        var scroll = () =>
        {
            var observer = app.FindComponent<InfiniteScroll>();
            observer.InvokeAsync(observer.Instance.TargetReached).GetAwaiter().GetResult();
            return Shown(app.FindComponent<Index>().Instance).Length;
        };

        // Paging runs 18 cards, then 6 more for 24, then the last 2 for 26; a further signal adds
        // nothing once the list is used up.
        Assert.Equal(18, Filter(app, p => p.OrderBy = false).Length);
        Assert.Equal(24, scroll());
        Assert.Equal(26, scroll());
        Assert.Equal(26, scroll());
    }

    [Fact]
    public void ParseStr_LabelsExtendedRegionalAndPlainSubsets()
    {
        // ParseStr works on a bare Index that was never rendered.
        var page = new Index();

        Assert.Equal("Cyrillic Extended", page.ParseStr("cyrillic-ext"));
        Assert.Equal("Chinese (Hong Kong)", page.ParseStr("chinese-hongkong"));
        Assert.Equal("Thai", page.ParseStr("thai"));
    }

    [Fact]
    public void LanguageTibetan_MatchesTheTibetanSubset()
    {
        var app = Browse();

        Click(app, "a.dropdown-item", "Tibetan");

        app.WaitForAssertion(() => Assert.Equal("1 family", Families(app)));
    }
}

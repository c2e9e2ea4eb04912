/*
 * Checks that Data's preferences make a round trip through local storage into a fresh session, and
 * that a blank saved entry leaves the defaults. Also checks that FontModel equality follows
 * content.
 */
using Blazored.LocalStorage;
using BrasaFen.Client.Models;
using BrasaFen.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BrasaFen.Tests;

/// <summary>
/// The preferences kept in local storage (Services/Data), and the font models (Models/Font).
/// </summary>
public class DataTests : AppTest
{
    [Fact]
    public void RestorePreferences_BringsBackTextSelectionAndThemeButNotTheOpenSidebar()
    {
        var saved = new Data { CurrText = "Sphinx of black quartz", IsDarkMode = true, SidebarOpen = true };
        saved.SelectedVariants["Lato"] = new() { "400", "700i" };
        // The write goes through this session's JS interop, which records it, so SavedPreferences
        // can hand the same string to the reloaded session.
        saved.UpdatePreferences(Services.GetRequiredService<ISyncLocalStorageService>());

        // Reload builds a second context whose localStorage.getItem returns that string, as on a
        // new start of the app.
        using var reloaded = Reload(SavedPreferences());
        var data = new Data();
        data.RestorePreferences(reloaded.Services.GetRequiredService<ISyncLocalStorageService>());

        Assert.Equal("Sphinx of black quartz", data.CurrText);
        Assert.True(data.IsDarkMode);
        Assert.Equal(new[] { "400", "700i" }, data.SelectedVariants["Lato"]);
        // The sidebar was saved as open but comes back closed.
        Assert.False(data.SidebarOpen);
    }

    [Fact]
    public void RestorePreferences_LeavesTheDefaultsForABlankEntry()
    {
        // The saved entry is a JSON string holding only spaces.
        using var reloaded = Reload("\"  \"");
        var data = new Data();
        data.RestorePreferences(reloaded.Services.GetRequiredService<ISyncLocalStorageService>());

        Assert.Equal("The quick brown fox jumps over the lazy dog.", data.CurrText);
        Assert.False(data.IsDarkMode);
        Assert.Empty(data.SelectedVariants);
    }

    [Fact]
    public void FontModel_MatchingModelsWithTheirOwnListsAreOneKey()
    {
        FontModel Model() => new() { FontFamily = "Lato", FontVariants = { new FontVariant { Language = "latin", FontStyle = "normal", FontWeight = "400" } } };

        // Two separately built models with equal contents, their own variant lists included,
        // collapse to one set entry, so equality and hashing go by the lists' contents.
        Assert.Single(new HashSet<FontModel> { Model(), Model() });
    }
}

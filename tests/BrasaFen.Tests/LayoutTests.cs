/*
 * Calls MainLayout's CSS builders directly against a selection set on the shared Data. It also
 * removes picks through the Fonts sidebar and checks the embed code and the saved preferences
 * after each removal.
 */
using Bunit;
using BrasaFen.Client.Shared;
using BrasaFen.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BrasaFen.Tests;

/// <summary>
/// The Fonts sidebar's rules (Shared/MainLayout): the stylesheet URL, the font-family rules and
/// removing what was picked.
/// </summary>
public class LayoutTests : AppTest
{
    [Fact]
    public void GeneratedCss_OrdersFamiliesAndWeightsAndNamesEachFamilysCategory()
    {
        var app = Browse();
        var layout = app.FindComponent<MainLayout>().Instance;
        // The whole selection is replaced, and the builders read it when called.
        Services.GetRequiredService<Data>().SelectedVariants = new()
        {
            ["Fira Code"] = new() { "700", "300" },
            ["Aleo"] = new() { "700i", "400", "700" },
        };

        // Families are ordered by id (aleo before fira-code), each id lower-case and hyphenated,
        // and weights are sorted, so 700i, 400, 700 gives 400,700,700i.
        Assert.Equal($"{Cdn}/css?family=aleo:400,700,700i|fira-code:300,700", layout.GenerateCSSUrl());
        // Each rule ends in the family's category from the catalogue.
        Assert.Equal(new[] { "font-family: 'Aleo', serif;", "font-family: 'Fira Code', monospace;" }, layout.GenerateCSSIncludes());
    }

    [Fact]
    public void RemoveVariant_DropsAFamilyWithNoWeightsLeft()
    {
        var app = Browse();
        Services.GetRequiredService<Data>().SelectedVariants["Lato"] = new() { "400", "700i" };
        Click(app, "a.open-btn");
        // An italic pick is listed as 700 (italic).
        Assert.Equal(new[] { "400", "700 (italic)" }, app.FindAll("div.sidebar div.font-list div.d-flex > div").Select(d => d.TextContent));

        // The first remove link, not the switch-url link, drops 400, and the URL and saved
        // selection keep only 700i.
        Click(app, "div.sidebar div.font-list div.d-flex a:not(.switch-url)");
        Assert.Equal($"@import url({Cdn}/css?family=lato:700i);", app.Find("div.sidebar pre").TextContent);
        Assert.Equal(new[] { "700i" }, SavedData().SelectedVariants["Lato"]);

        // Removing the last weight drops Lato entirely: the URL is bare, the Embed CSS heading
        // goes and the saved selection is empty.
        Click(app, "div.sidebar div.font-list div.d-flex a:not(.switch-url)");
        Assert.Equal($"@import url({Cdn}/css);", app.Find("div.sidebar pre").TextContent);
        Assert.DoesNotContain("Embed CSS", app.Find("div.sidebar").TextContent);
        Assert.Empty(SavedData().SelectedVariants);
    }
}

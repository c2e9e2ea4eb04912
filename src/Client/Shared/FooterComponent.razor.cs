/*
 * Renders the page footer as a navbar-styled bar of three fixed links. Its background class
 * switches between dark and light with the DarkMode parameter, so the parent keeps it in step with
 * the theme.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BrasaFen.Client.Shared;

/// <summary>
/// Page footer with the navbar's page links; its background follows dark mode like the navbar's.
/// </summary>
public class FooterComponent : ComponentBase
{
    [Parameter]
    public bool DarkMode { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "footer");
        // With DarkMode true the class ends in bg-dark, and with false in bg-light, while the
        // other navbar classes stay the same.
        builder.AddAttribute(1, "class", "footer navbar navbar-expand navbar-light bg-" + (DarkMode ? "dark" : "light"));
        builder.AddMarkupContent(2, "<div class=\"container\"><ul class=\"navbar-nav\"><li class=\"nav-item\"><a class=\"nav-link\" href=\"/\">Browse Fonts</a></li>\n            <li class=\"nav-item\"><a class=\"nav-link\" href=\"/faq\">FAQ</a></li>\n            <li class=\"nav-item\"><a class=\"nav-link\" href=\"/about\">About</a></li></ul></div>");
        builder.CloseElement();
    }
}

/*
 * Renders a static 404 page. A robots noindex meta tag comes first, followed by a text column with
 * a link back to the home page and an illustration column.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BrasaFen.Client.Shared;

public class NotFoundComponent : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<meta name=\"robots\" content=\"noindex\">\n\n");
        // The illustration is included twice: once inside the text column under a mobile-specific
        // class, and once in a column marked hidden-mobile.
        builder.AddMarkupContent(1, "<div class=\"container custom-cont animate__animated animate__fadeIn\"><div class=\"row \"><div class=\"col-md-6 col-12\"><div class=\"not-found-container\"><h1>404</h1>\n                <p>Looks like bunnies ate<br> one of our servers!</p>\n                <br>\n                <div class=\"not-found-bunny-mobile\"><img src=\"/assets/404.svg\" class=\"img-fluid\" alt=\"404\"></div>\n                <a class=\"home-btn\" href=\"/\">Go to Home Page</a></div></div>\n        <div class=\"col-md-6 vertical-center horizontal-center hidden-mobile\"><img src=\"/assets/404.svg\" class=\"img-fluid not-found-bunny\" alt=\"404\"></div></div></div>");
    }
}

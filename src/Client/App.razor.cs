/*
 * Defines the root component by building the router's render tree in code. A matched route has its
 * RouteData cascaded to descendants and is shown inside MainLayout. An unmatched URL sets a page
 * title and shows NotFoundComponent inside the same layout.
 */
using BrasaFen.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace BrasaFen.Client;

public class App : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 15 are fixed literals, one per source position, which the
        // renderer's diffing relies on.
        builder.OpenComponent<Router>(0);
        builder.AddAttribute(1, "AppAssembly", typeof(App).Assembly);
        // The router supplies RouteData for each match, and wrapping the view in a CascadingValue
        // passes that same data to nested components.
        builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder =>
        {
            foundBuilder.OpenComponent<CascadingValue<RouteData>>(3);
            foundBuilder.AddAttribute(4, "Value", routeData);
            // IsFixed marks the value as unchanging, so descendants read it once and are not
            // tracked for updates.
            foundBuilder.AddAttribute(5, "IsFixed", true);
            foundBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(viewBuilder =>
            {
                viewBuilder.OpenComponent<RouteView>(7);
                viewBuilder.AddAttribute(8, "RouteData", routeData);
                viewBuilder.AddAttribute(9, "DefaultLayout", typeof(MainLayout));
                viewBuilder.CloseComponent();
            }));
            foundBuilder.CloseComponent();
        }));
        builder.AddAttribute(10, "NotFound", (RenderFragment)(notFoundBuilder =>
        {
            notFoundBuilder.AddMarkupContent(11, "<title>404 | Bunny Fonts</title>\n        ");
            notFoundBuilder.OpenComponent<LayoutView>(12);
            notFoundBuilder.AddAttribute(13, "Layout", typeof(MainLayout));
            notFoundBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<NotFoundComponent>(15);
                contentBuilder.CloseComponent();
            }));
            notFoundBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}

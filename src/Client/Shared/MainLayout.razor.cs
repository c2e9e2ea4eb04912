/*
 * Builds the site shell: a navbar, a slide-in sidebar that summarizes the selected font variants
 * with copyable embed snippets, and the routed page body. On first render it downloads the font
 * list from the app's own 'list' path into CachedVariants, restores saved preferences into the
 * shared Data service and re-renders. Theme and selection state live in Data and are written back
 * to local storage after each change. The sidebar reads Data.SelectedVariants to build the
 * stylesheet URL and CSS lines. Pages receive CachedVariants and an update callback as cascading
 * values, so they can change Data and then ask the layout to redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using BrasaFen.Client.Models;
using BrasaFen.Services;
using Flurl;
using Flurl.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;

namespace BrasaFen.Client.Shared
{
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// Font metadata keyed by slug (lowercased, spaces turned into hyphens). It is empty until
        /// the first-render fetch replaces it. GenerateCSSIncludes looks up each selected family
        /// here.
        /// </summary>
        public Dictionary<string, DisplayVariant> CachedVariants = new Dictionary<string, DisplayVariant>();
        public Dictionary<string, List<string>> StaticVariants = new Dictionary<string, List<string>>();
        public string IncludeCss = "";
        /// <summary>
        /// Starts true and is cleared only once the list fetch and the preference restore have both
        /// completed.
        /// </summary>
        public bool Loading = true;
        /// <summary>
        /// The sidebar's class while closed. 'd-none' keeps it hidden until it has been opened
        /// once. After that, the Fonts button swaps in the slide-out class so later closes animate
        /// instead of vanishing.
        /// </summary>
        public string CurrClass = "d-none";

        /// <summary>
        /// Core Variables
        /// </summary>
        [CascadingParameter]
        public RouteData routeData { get; set; }

        [Inject]
        ISyncLocalStorageService localStorage { get; set; }

        [Inject]
        Data Data { get; set; }

        [Inject]
        NavigationManager navManager { get; set; }


        //State Variables
        public bool NavbarOpen = false;
        public bool HTMLMode = false;

        /// <summary>
        /// Cascaded to pages through the outer CascadingValue. Invoking it runs UpdateContent, so
        /// the sidebar reflects changes a page made to Data. Each access builds a new EventCallback
        /// bound to this component.
        /// </summary>
        EventCallback UpdateHandler => EventCallback.Factory.Create(this, UpdateContent);

        public async Task UpdateContent()
        {
            // InvokeAsync runs StateHasChanged on the renderer's synchronization context, so the
            // redraw is valid even when the callback is raised from elsewhere.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Generate CSS Embed Code
        /// </summary>
        public List<string> GenerateCSSIncludes()
        {
            List<string> OutStr = new List<string>();
            // Families are ordered by name so these lines match the family order in
            // GenerateCSSUrl.
            foreach (var item in Data.SelectedVariants.OrderBy(e => e.Key))
            {
                // The family name is slugged to find its entry, and that entry's category is
                // slugged as the generic fallback. For example, 'Open Sans' with category 'Sans
                // Serif' yields font-family: 'Open Sans', sans-serif;. A selected family with no
                // entry in CachedVariants makes the indexer throw KeyNotFoundException.
                OutStr.Add($@"font-family: '{item.Key}', {CachedVariants[item.Key.ToLower().Replace(" ", "-")].Category.ToLower().Replace(" ", "-")};");
            }

            return OutStr;
        }

        /// <summary>
        /// Generate CSS Link Code
        /// </summary>
        public string GenerateCSSUrl()
        {
            // Uses the same name ordering as GenerateCSSIncludes. With nothing selected the loop
            // never runs and the bare endpoint is returned.
            var FamilyList = Data.SelectedVariants.OrderBy(e => e.Key);
            var OutStr = "https://fonts.bunny.net/css";

            int ind = 0;
            foreach (var family in FamilyList)
            {
                // Families are written as slugs joined by '|', with weights after a colon,
                // separated by commas. For example, 'Roboto' with 700, 400i, 400 and 'Open Sans'
                // with 400 append ?family=open-sans:400|roboto:400,400i,700 to the endpoint.
                var FamilyStr = family.Key.ToLower().Replace(" ", "-");
                int vind = 0;

                if (ind == 0)
                {
                    OutStr += $"?family={FamilyStr}";
                }
                else
                {
                    OutStr += $"|{FamilyStr}";
                }
                // Sort works in place, so building the URL reorders the weight lists stored in
                // Data.SelectedVariants.
                family.Value.Sort();
                foreach (var variant in family.Value)
                {
                    // The first weight gets a colon and each later one a comma. A family with an
                    // empty weight list is written with no colon at all.
                    if (vind == 0)
                    {
                        OutStr += ":" + variant;
                    }
                    else if (vind < family.Value.Count)
                    {
                        OutStr += "," + variant;

                    }

                    vind++;
                }
                ind++;
            }

            return OutStr;
        }


        /// <summary>
        /// Dark Mode Toggle
        /// </summary>
        public async Task DarkModeToggle(bool val)
        {
            // The value is saved at once. The re-render comes from the EventCallback that invoked
            // this method, because that callback targets this component.
            Data.IsDarkMode = val;
            Data.UpdatePreferences(localStorage);
        }

        /// <summary>
        /// Remove Variant From Selection
        /// </summary>
        public async Task RemoveVariant(string family, string wght)
        {
            // family must currently be a key, or both indexers throw KeyNotFoundException.
            // Removing a weight that is not in the list just returns false.
            Data.SelectedVariants[family].Remove(wght);
            // A family whose last weight is removed is dropped entirely, so neither the sidebar
            // nor the URL lists it with no weights.
            if (Data.SelectedVariants[family].Count == 0)
            {
                Data.SelectedVariants.Remove(family);
            }
            Data.UpdatePreferences(localStorage);
        }


        /// <summary>
        /// On Render Load List
        /// </summary>
        protected override async Task<Task> OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Appends 'list' to the app's base URI and reads the body as a JSON object mapping
                // slug to DisplayVariant. If the request or deserialization throws, the later
                // steps never run: Loading stays true and preferences are not restored.
                var resp = await navManager.BaseUri.AppendPathSegment("list").GetStringAsync();
                CachedVariants = JsonConvert.DeserializeObject<Dictionary<string, DisplayVariant>>(resp);
                // Preferences are restored only after CachedVariants is filled, because the
                // restored selection is rendered through GenerateCSSIncludes, which looks each
                // family up there.
                Data.RestorePreferences(localStorage);
                Loading = false;
                // State changed inside OnAfterRenderAsync does not trigger a render on its own, so
                // this explicit call is what shows the loaded list and restored theme.
                await InvokeAsync(StateHasChanged);
            }
            return base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Layout Markup
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site so the renderer's diff can match frames
            // between renders. Each if branch has its own numbers, and loop bodies reuse theirs on
            // every pass. Any new builder call needs a number no other call site uses.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-content " + (Data.IsDarkMode ? "dark-theme" : ""));
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenElement(4, "nav");
            // Dark mode adds dark-theme to the wrapper, switches the navbar background and selects
            // the other logo file.
            builder.AddAttribute(5, "class", "navbar navbar-expand-md navbar-light bg-" + (Data.IsDarkMode ? "dark" : "light"));
            builder.OpenElement(6, "a");
            builder.AddAttribute(7, "class", "navbar-brand");
            builder.AddAttribute(8, "href", "/");
            builder.OpenElement(9, "img");
            builder.AddAttribute(10, "class", "logo img-fluid");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => NavbarOpen = false));
            builder.AddAttribute(12, "src", "https://bunny.net/v2/images/" + (Data.IsDarkMode ? "bunnynet-logo.svg" : "bunnynet-logo-dark.svg"));
            builder.AddAttribute(13, "alt", "logo");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n\n                ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "group");
            // The icon shows the theme a click switches to: a sun in dark mode, a moon otherwise.
            // A second copy of this toggle sits inside the nav list.
            if (Data.IsDarkMode)
            {
                builder.OpenElement(17, "a");
                builder.AddAttribute(18, "class", "navbar-toggler dark-toggle");
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => DarkModeToggle(false)));
                builder.AddMarkupContent(20, "<i class=\"fas fa-sun\"></i>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(21, "a");
                builder.AddAttribute(22, "class", "navbar-toggler dark-toggle");
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => DarkModeToggle(true)));
                builder.AddMarkupContent(24, "<i class=\"fas fa-moon\"></i>");
                builder.CloseElement();
            }
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "aria-label", "Navbar Toggle");
            builder.AddAttribute(27, "class", "navbar-toggler");
            builder.AddAttribute(28, "type", "button");
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => NavbarOpen = !NavbarOpen));
            builder.AddMarkupContent(30, "<i class=\"fas fa-bars\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(31, "\n\n                ");
            builder.OpenElement(32, "div");
            // d-block overrides the collapse class, so the menu stays visible on small screens
            // while NavbarOpen is true. Each nav link's click sets it back to false.
            builder.AddAttribute(33, "class", "collapse navbar-collapse " + (NavbarOpen ? "d-block" : ""));
            builder.AddAttribute(34, "id", "navbarSupportedContent");
            builder.AddMarkupContent(35, "<ul class=\"navbar-nav mr-auto\"></ul>\n                    \n                    ");
            builder.OpenElement(36, "ul");
            builder.AddAttribute(37, "class", "navbar-nav");

            builder.OpenElement(38, "li");
            // An item is marked selected when the routed page type matches its page. With no
            // RouteData cascaded, no item is marked.
            builder.AddAttribute(39, "class", "nav-item " + (routeData != null ? (routeData.PageType == typeof(Pages.Index) ? "selected" : "") : ""));
            builder.OpenElement(40, "a");
            builder.AddAttribute(41, "class", "nav-link");
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => NavbarOpen = false));
            builder.AddAttribute(43, "href", "/");
            builder.AddContent(44, "Browse Fonts");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(45, "\n                        ");

            builder.OpenElement(46, "li");
            builder.AddAttribute(47, "class", "nav-item " + (routeData != null ? (routeData.PageType == typeof(Pages.FAQ) ? "selected" : "") : ""));
            builder.OpenElement(48, "a");
            builder.AddAttribute(49, "class", "nav-link");
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => NavbarOpen = false));
            builder.AddAttribute(51, "href", "/faq");
            builder.AddContent(52, "FAQ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(53, "\n                        ");

            builder.OpenElement(54, "li");
            builder.AddAttribute(55, "class", "nav-item " + (routeData != null ? (routeData.PageType == typeof(Pages.About) ? "selected" : "") : ""));
            builder.OpenElement(56, "a");
            builder.AddAttribute(57, "class", "nav-link");
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => NavbarOpen = false));
            builder.AddAttribute(59, "href", "/about");
            builder.AddContent(60, "About");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(61, "\n                        ");
            builder.AddMarkupContent(62, "<li class=\"nav-item\"><a class=\"nav-link\" target=\"_blank\" href=\"https://bunny.net\">bunny.net</a></li>\n                        ");

            builder.OpenElement(63, "li");
            // d-none d-md-block hides this copy of the theme toggle on small screens.
            builder.AddAttribute(64, "class", "nav-item d-none d-md-block");
            if (Data.IsDarkMode)
            {
                builder.OpenElement(65, "a");
                builder.AddAttribute(66, "class", "nav-link dark-toggle");
                builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => DarkModeToggle(false)));
                builder.AddMarkupContent(68, "<i class=\"fas fa-sun\"></i>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(69, "a");
                builder.AddAttribute(70, "class", "nav-link dark-toggle");
                builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => DarkModeToggle(true)));
                builder.AddMarkupContent(72, "<i class=\"fas fa-moon\"></i>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(73, "\n                        ");

            builder.OpenElement(74, "li");
            builder.AddAttribute(75, "class", "nav-item");
            builder.OpenElement(76, "a");
            builder.AddAttribute(77, "class", "nav-link open-btn");
            // Toggles the sidebar and sets CurrClass to the slide-out class, so a later close
            // plays the animation instead of returning to the initial hidden state.
            builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e =>
            {
                Data.SidebarOpen = !Data.SidebarOpen;
                CurrClass = "animate__animated animate__slideOutRight";
            }));
            builder.AddMarkupContent(79, "\n                                Fonts &nbsp;<i class=\"far fa-plus\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(80, "\n\n\n\n\n    ");

            //Sidebar
            builder.OpenElement(81, "div");
            // When open, the slide-in class applies. When closed, CurrClass applies, which is
            // 'd-none' until the Fonts button has been clicked once.
            builder.AddAttribute(82, "class", "sidebar " + (Data.SidebarOpen ? "animate__animated animate__slideInRight" : CurrClass));
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "d-flex justify-content-between");
            builder.AddMarkupContent(85, "<h3>Fonts</h3>\n            ");
            builder.OpenElement(86, "h3");
            builder.AddAttribute(87, "class", "close-btn");
            // Closing here leaves CurrClass unchanged, so the slide-out class set when the sidebar
            // was opened is what applies.
            builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => Data.SidebarOpen = false));
            builder.AddMarkupContent(89, "<i class=\"fal fa-times\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(90, "\n\n        ");

            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "font-list");
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "font-group");
            builder.AddAttribute(95, "style", "padding-bottom:1px");
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "d-flex justify-content-between");
            builder.OpenElement(98, "p");
            builder.AddContent(99, HTMLMode ? "HTML" : "CSS");
            builder.CloseElement();
            if (HTMLMode)
            {
                builder.OpenElement(100, "a");
                builder.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => HTMLMode = !HTMLMode));
                builder.AddAttribute(102, "class", "switch-url");
                builder.AddContent(103, "Switch to CSS");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(104, "a");
                builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => HTMLMode = !HTMLMode));
                builder.AddAttribute(106, "class", "switch-url");
                builder.AddContent(107, "Switch to HTML");
                builder.CloseElement();
            }
            builder.CloseElement();
            if (!HTMLMode)
            {
                builder.OpenElement(108, "pre");
                builder.AddAttribute(109, "style", "width:100%;word-break:break-all;white-space:pre-wrap");
                // AddContent renders the string as escaped text, so the snippet appears literally
                // for copying rather than acting on this page.
                builder.AddContent(110, "@import url(" + GenerateCSSUrl() + ");");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(111, "pre");
                builder.AddAttribute(112, "style", "width:100%;word-break:break-all;white-space:pre-wrap");
                // The link tags are also shown as text. The preconnect tag comes before the
                // stylesheet link.
                builder.AddContent(113, "<link rel=\"preconnect\" href=\"https://fonts.bunny.net\">\n<link href=\"" + GenerateCSSUrl() + "\" rel=\"stylesheet\" />");
                builder.CloseElement();
            }
            builder.CloseElement();
            // GenerateCSSIncludes is called here and again for the loop, rebuilding the list each
            // time. The Embed CSS block appears only when at least one family is selected.
            if (GenerateCSSIncludes().Count > 0)
            {
                builder.OpenElement(114, "div");
                builder.AddAttribute(115, "class", "font-group");
                builder.AddAttribute(116, "style", "padding-bottom:1px");
                builder.AddMarkupContent(117, "<p>Embed CSS</p>\n                    ");
                builder.OpenElement(118, "pre");
                builder.AddAttribute(119, "style", "width:100%;word-break:break-all;white-space:pre-wrap");
                foreach (var include in GenerateCSSIncludes())
                {
                    builder.AddContent(120, include + "\n");
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // One group per selected family, in dictionary order rather than sorted by name.
            // Weights inside a group are ordered by string value.
            foreach (var item in Data.SelectedVariants)
            {
                builder.OpenElement(121, "div");
                builder.AddAttribute(122, "class", "font-list");
                builder.OpenElement(123, "div");
                builder.AddAttribute(124, "class", "font-group");
                builder.OpenElement(125, "p");
                builder.AddContent(126, item.Key);
                builder.CloseElement();
                foreach (var wght in item.Value.OrderBy(e => e))
                {
                    // A trailing 'i' marks an italic weight, so '400i' is shown as '400 (italic)'.
                    // Replace strips every 'i' character in the string.
                    if (wght.EndsWith("i"))
                    {
                        builder.OpenElement(127, "div");
                        builder.AddAttribute(128, "class", "d-flex justify-content-between");
                        builder.OpenElement(129, "div");
                        builder.AddContent(130, wght.Replace("i", ""));
                        builder.AddContent(131, " (italic)");
                        builder.CloseElement();
                        builder.AddMarkupContent(132, "\n                                ");
                        builder.OpenElement(133, "a");
                        // The lambda captures this iteration's family key and weight, so each
                        // remove button deletes its own variant. The re-render after the click
                        // shows the reduced selection.
                        builder.AddAttribute(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => RemoveVariant(item.Key, wght)));
                        builder.AddMarkupContent(135, "<i class=\"fal fa-times\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(136, "div");
                        builder.AddAttribute(137, "class", "d-flex justify-content-between");
                        builder.OpenElement(138, "div");
                        builder.AddContent(139, wght);
                        builder.CloseElement();
                        builder.AddMarkupContent(140, "\n                                ");
                        builder.OpenElement(141, "a");
                        builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => RemoveVariant(item.Key, wght)));
                        builder.AddMarkupContent(143, "<i class=\"fal fa-times\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(144, "\n\n\n    ");

            //Page Content
            builder.OpenComponent<CascadingValue<EventCallback>>(145);
            // Two nested CascadingValues wrap the page body. The outer supplies UpdateHandler and
            // the inner supplies CachedVariants, and descendants match each by type.
            builder.AddAttribute(146, "Value", UpdateHandler);
            builder.AddAttribute(147, "ChildContent", (RenderFragment)(handlerContent =>
            {
                handlerContent.OpenComponent<CascadingValue<Dictionary<string, DisplayVariant>>>(148);
                // Passes the dictionary current at render time. After the first-render fetch
                // replaces CachedVariants, the next render cascades the new instance.
                handlerContent.AddAttribute(149, "Value", CachedVariants);
                handlerContent.AddAttribute(150, "ChildContent", (RenderFragment)(pageContent =>
                {
                    pageContent.AddContent(151, Body);
                    pageContent.AddMarkupContent(152, "\n\n            ");
                    pageContent.OpenElement(153, "div");
                    // On the index page the footer wrapper is hidden below the md breakpoint. On
                    // other pages, and when RouteData is null, the wrapper gets no class.
                    pageContent.AddAttribute(154, "class", routeData != null ? (routeData.PageType == typeof(Pages.Index) ? "d-none d-md-block" : "") : "");
                    pageContent.OpenComponent<FooterComponent>(155);
                    pageContent.AddAttribute(156, "DarkMode", Data.IsDarkMode);
                    pageContent.CloseComponent();
                    pageContent.CloseElement();
                }));
                handlerContent.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

    }
}

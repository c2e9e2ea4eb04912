/*
 * Serves a fixed FAQ page at "/faq". The render tree writes a title, a meta description and a
 * collapsible accordion as raw markup; no field or parameter feeds it, so every render produces
 * the same output. After the first render, the page calls the JavaScript function PageLoaded and
 * then asks the injected Data service to restore saved preferences from local storage. The page
 * itself renders none of those preferences, so the restore only changes the Data service's state.
 */
using BrasaFen.Client.Models;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.JSInterop;
using System.Security.Cryptography;
using Newtonsoft.Json;
using BrasaFen.Services;
using Flurl.Http;

namespace BrasaFen.Client.Pages
{
    /// <summary>
    /// The route attribute registers the page with the router. The class derives from
    /// LayoutComponentBase, so it has a Body parameter, but BuildRenderTree never renders it.
    /// </summary>
    [Route("/faq")]
    public class FAQ : LayoutComponentBase{
        /// <summary>
        /// The storage service is the synchronous variant, so RestorePreferences can receive it and
        /// read from it without awaiting anything.
        /// </summary>
        [Inject] ISyncLocalStorageService localStorage { get; set; } = default!;
        [Inject] Data Data { get; set; } = default!;
        [Inject] IJSRuntime JS { get; set; } = default!;
        [Inject] NavigationManager navManager { get; set; } = default!;

        /// <summary>
        /// Only two frames are emitted, with sequence numbers 0 and 1. Because both hold constant
        /// markup, a re-render finds nothing to change in the DOM.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The title and meta tags are written inline at the point where this component
            // renders. They do not go through a head-management component.
            builder.AddMarkupContent(0,
                "<title>Frequently Asked Questions | Bunny Fonts</title>\n" +
                "<meta name=\"description\" content=\"Take a quick look at our Frequently Asked Questions and answers regarding Bunny Fonts and how to use them.\">\n\n");
            // The data-toggle, data-target and data-parent attributes drive Bootstrap's collapse
            // script. Because of data-parent, opening one panel closes the others. The first panel
            // starts open ("collapse show"), and the remaining titles start with the "collapsed"
            // class to match their closed bodies.
            builder.AddMarkupContent(1,
                "<div class=\"container custom-cont\"><div class=\"info-container\"><div class=\"row\"><div class=\"col-md-6 vertical-center horizontal-center hidden-mobile\"><img src=\"/assets/faq-bunny.svg\" class=\"img-fluid\" alt=\"faq\"></div>\n" +
                "            <div class=\"col-md-6 col-12 vertical-center\"><h1>FAQ</h1>\n" +
                "                  \n" +
                "                <div id=\"accordion\"><div class=\"expand-info\"><div class=\"expand-title\" data-toggle=\"collapse\" data-target=\"#collapseOne\">\n" +
                "                            What personal data do you collect?\n" +
                "                        </div>\n" +
                "                        <div id=\"collapseOne\" class=\"collapse show\" data-parent=\"#accordion\"><div class=\"expand-content\">\n" +
                "                                When using Bunny Fonts, no personal data or logs are stored. All the requests are processed completely anonymously.\n" +
                "                            </div></div></div>\n" +
                "                    <div class=\"expand-info\"><div class=\"expand-title collapsed\" data-toggle=\"collapse\" data-target=\"#collapseTwo\">\n" +
                "                            Are Bunny Fonts compatible with Google Fonts?\n" +
                "                        </div>\n" +
                "                        <div id=\"collapseTwo\" class=\"collapse\" data-parent=\"#accordion\"><div class=\"expand-content\">\n" +
                "                                Yes! Bunny Fonts were designed as a privacy-friendly drop-in replacement for Google Fonts holding the same API format.\n" +
                "                            </div></div></div>\n" +
                "                    <div class=\"expand-info\"><div class=\"expand-title collapsed\" data-toggle=\"collapse\" data-target=\"#collapseThree\">\n" +
                "                            Can I use Bunny Fonts commercially?\n" +
                "                        </div>\n" +
                "                        <div id=\"collapseThree\" class=\"collapse\" data-parent=\"#accordion\"><div class=\"expand-content\">\n" +
                "                                All fonts in the collection are fully open source, meaning you can use them without any fees in any of your products & projects. For information on licensing, you can check the details page for each of the fonts.\n" +
                "                            </div></div></div>\n" +
                "                    <div class=\"expand-info\"><div class=\"expand-title collapsed\" data-toggle=\"collapse\" data-target=\"#collapseFour\">\n" +
                "                            Where can I use Bunny Fonts?\n" +
                "                        </div>\n" +
                "                        <div id=\"collapseFour\" class=\"collapse\" data-parent=\"#accordion\"><div class=\"expand-content\">\n" +
                "                                You can use fonts distributed through Bunny Fonts on your website or any projects, regardless of whether they are free or commercial. Please remember that not all fonts share the same license either; some require the inclusion of attribution information when re-distributed. Such licenses are provided when you visit a font family's page.\n" +
                "                            </div></div></div>\n" +
                "                    <div class=\"expand-info\"><div class=\"expand-title collapsed\" data-toggle=\"collapse\" data-target=\"#collapseFive\">\n" +
                "                            Will fonts ever change? Are they \"frozen\"?\n" +
                "                        </div>\n" +
                "                        <div id=\"collapseFive\" class=\"collapse\" data-parent=\"#accordion\"><div class=\"expand-content\">\n" +
                "                                Yes and no. Font files will change periodically with any fixes or improvements that are made by the respective font authors. <br><br>To answer the question: no, fonts are not \"frozen\" (or locked) at any point in time.\n" +
                "                            </div></div></div>\n" +
                "                    <div class=\"expand-info\"><div class=\"expand-title collapsed\" data-toggle=\"collapse\" data-target=\"#collapseSix\">\n" +
                "                            Acknowledgements\n" +
                "                        </div>\n" +
                "                        <div id=\"collapseSix\" class=\"collapse\" data-parent=\"#accordion\"><div class=\"expand-content\"><ul><li>FontSource (MIT License)</li>\n" +
                "                                    <li>Adobe Blank (SIL Open Font License)</li></ul></div></div></div></div></div></div></div></div>");
        }

        /// <summary>
        /// This work runs only on the first render, once the DOM exists and JS interop is
        /// available, so the page-load script and the preference restore each happen once per page
        /// instance.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The call is awaited before the restore, so the script finishes first. If the
                // call throws, RestorePreferences is not reached.
                await JS.InvokeVoidAsync("PageLoaded");
                Data.RestorePreferences(localStorage);
            }

            // The base implementation is still called on every render, including renders where
            // firstRender is false.
            await base.OnAfterRenderAsync(firstRender);
        }
    }
}

/*
 * Serves the about page: a static two-column block with a three-panel accordion, plus setup on the
 * first render. After that first render it calls the page-loaded script hook, then restores saved
 * preferences from local storage into the shared Data service. QuestionList and SetOption keep a
 * one-selected-at-a-time flag set over three entries. The markup is written as two fixed blocks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using BrasaFen.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BrasaFen.Client.Pages;

[Route("/about")]
public class About : LayoutComponentBase
{
    [Inject] ISyncLocalStorageService localStorage { get; set; }
    [Inject] Data Data { get; set; }
    [Inject] IJSRuntime JS { get; set; }
    [Inject] NavigationManager navManager { get; set; }

    /// <summary>
    /// One flag per accordion entry. The first flag starts true, and after any SetOption call
    /// exactly one flag is true.
    /// </summary>
    public List<bool> QuestionList = new() { true, false, false };

    /// <summary>
    /// Clears every flag, then sets the one at id. For example, SetOption(2) on {true,false,false}
    /// gives {false,false,true}. id must be 0 to Count-1 or the List indexer throws
    /// ArgumentOutOfRangeException, and that throw happens after all flags have already been
    /// cleared.
    /// </summary>
    public void SetOption(int id)
    {
        for (var i = 0; i < QuestionList.Count; i++)
        {
            QuestionList[i] = false;
        }

        QuestionList[id] = true;
    }

    protected override async Task<Task> OnAfterRenderAsync(bool firstRender)
    {
        // Setup runs once per component instance. Later renders only fall through to the base
        // call.
        if (firstRender)
        {
            // The script call is awaited before preferences are restored, so Data changes only
            // after the JS hook completes. If the hook throws, the restore is skipped.
            await JS.InvokeVoidAsync("PageLoaded");
            // restore user preferences
            Data.RestorePreferences(localStorage);
        }

        return base.OnAfterRenderAsync(firstRender);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<title>About Bunny Fonts | Faster & GDPR friendly Fonts</title>\n<meta name=\"description\" content=\"Strengthen your privacy, improve your performance and give your website a personality by using Bunny Fonts. The only fully GDPR fonts powered by a CDN!\">\n\n");
        // Accordion state lives in the markup itself. The first panel carries 'show' and the
        // others start 'collapsed', each title names its panel through data-target, and a shared
        // data-parent groups the panels.
        builder.AddMarkupContent(1, "<div class=\"container custom-cont\"><div class=\"info-container\"><div class=\"row\"><div class=\"col-md-6 vertical-center horizontal-center hidden-mobile\"><img src=\"/assets/about-bunny.svg\" class=\"img-fluid\" alt=\"about\"></div>\n            <div class=\"col-md-6 vertical-center col-12\"><h1>About</h1>\n\n                <div id=\"accordion\"><div class=\"expand-info\"><div class=\"expand-title\" data-toggle=\"collapse\" data-target=\"#collapseOne\">\n                            What are Bunny Fonts?\n                        </div>\n                        <div id=\"collapseOne\" class=\"collapse show\" data-parent=\"#accordion\"><div class=\"expand-content\">\n                                Bunny Fonts is an open-source, privacy-first web font platform designed to put privacy back into the internet. <br><br>With a zero-tracking and no-logging policy, Bunny Fonts helps you stay fully GDPR compliant and puts your user's personal data into their own hands. Additionally, you can enjoy lightning-fast load times thanks to bunny.net's global CDN network to help improve SEO and deliver a better user experience.\n\n                            </div></div></div>\n                    <div class=\"expand-info\"><div class=\"expand-title collapsed\" data-toggle=\"collapse\" data-target=\"#collapseTwo\">\n                            Fully GDPR Compliant\n                        </div>\n                        <div id=\"collapseTwo\" class=\"collapse\" data-parent=\"#accordion\"><div class=\"expand-content\">\n                                Bunny Fonts are hosted by ObvaDex d.o.o. - an EU-based company - and were designed to help you stay fully GDPR compliant. No data or logs are ever collected or passed to a third party. Simply put: we cannot track or monitor your end-users in any way or form.\n                            </div></div></div>\n                    <div class=\"expand-info\"><div class=\"expand-title collapsed\" data-toggle=\"collapse\" data-target=\"#collapseThree\">\n                            Drop-in Replacement For Google Fonts\n                        </div>\n                        <div id=\"collapseThree\" class=\"collapse\" data-parent=\"#accordion\"><div class=\"expand-content\">\n                                The Bunny Fonts API was designed to be fully compatible with the Google Fonts CSS v1 API, making the switch as easy as changing the hostname. <br><br>\n                                Simply swap \"https://fonts.bunny.net/css\" in place of \"https://fonts.googleapis.com/css\" on your website's source code and let your users enjoy better privacy.\n                            </div></div></div></div></div></div></div></div>");
    }
}

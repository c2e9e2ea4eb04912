/*
 * Renders the root page as a font browser. It loads a map of font families once, then filters,
 * sorts and searches it, and shows the matching families as preview cards that grow by infinite
 * scrolling. OriginalVariants keeps the loaded list. ApplyFilter rebuilds Variants from it by
 * order, category, minimum style count and language, then Search narrows Variants by name and
 * hands the first page to TakeMore. TakeMore moves families from the front of Variants into
 * InfiniteVariants, the list the cards render, so Variants works as a queue of families not yet
 * shown. Search text, sample text and the style slider write to buffered fields, and three 100 ms
 * one-shot timers copy those into the live values once input pauses.
 */
using BrasaFen.Client.Models;
using BrasaFen.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Timers;
using Timer = System.Timers.Timer;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using Newtonsoft.Json;
using Flurl.Http;
using Sve.Blazor.InfiniteScroll.Components;

namespace BrasaFen.Client.Pages
{
    /// <summary>
    /// Served at the site root. All markup is built by hand in BuildRenderTree, and the three
    /// debounce timers are disposed with the component.
    /// </summary>
    [Route("/")]
    public class Index : LayoutComponentBase, IDisposable
    {
        /// <summary>
        /// Synchronous browser storage, passed to Data whenever preferences are saved or restored.
        /// </summary>
        [Inject]
        private ISyncLocalStorageService localStorage { get; set; }

        /// <summary>
        /// Shared state holding the current sample text and the dark-mode flag; both are persisted
        /// through localStorage.
        /// </summary>
        [Inject]
        private Data Data { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        /// <summary>
        /// Its BaseUri is the prefix of the family list request made on first render.
        /// </summary>
        [Inject]
        private NavigationManager navManager { get; set; }

        /// <summary>
        /// Family map supplied by an ancestor component; when it is non-null and non-empty, it is
        /// used instead of fetching the list.
        /// </summary>
        [CascadingParameter] 
        public Dictionary<string, DisplayVariant> CachedVariants { get; set; } = null!;

        /// <summary>
        /// Each key becomes a header in the sample-text dropdown, and each string under it becomes
        /// a clickable item that SetText applies.
        /// </summary>
        public Dictionary<string, List<string>> SampleTexts = new()
            {
                { "SYMBOLS", new List<string>() { "0123456789 ¿ ? ¡ ! & @ ‘ ’ “ ” « » % * ^ # $ £ € ¢ / ( ) [ ] { } . , ® ©"} },
                { "SENTENCES", new List<string>() { "The quick brown fox jumps over the lazy dog" } },
                { "ALPHABETS", new List<string> { "ABCDEFGHIJKLMNOPQRSTUVWXYZ", "ZYXWVUTSRQPONMLKJIHGFEDCBA" } }
            };

        /// <summary>
        /// Order must match category cards 1 to 5 in BuildRenderTree, because CategoryValue n
        /// selects Categories[n - 1]; card 0 means no category filter.
        /// </summary>
        public List<string> Categories = new()
            {
                "serif",
                "sans-serif",
                "display",
                "handwriting",
                "monospace",
            };

        /// <summary>
        /// Bootstrap column width for each card: list mode uses the full 12 columns, and grid mode
        /// uses 4, giving three cards per row at medium width and up.
        /// </summary>
        public string ColSize
        {
            get
            {
                return ListBy ? "12" : "4";
            }
        }

        /// <summary>
        /// While true, the next TakeMore takes 18 families instead of 6. Search sets it again so
        /// each new result set starts with a full first page.
        /// </summary>
        public bool FirstRun = true;

        /// <summary>
        /// True for list layout and false for grid; read through ColSize.
        /// </summary>
        public bool ListBy;
        /// <summary>
        /// Drives the sidebar's slide-in class. It is toggled by BuildFilterToggle and cleared by
        /// the sidebar close button.
        /// </summary>
        public bool SidebarOpen;

        /// <summary>
        /// Sidebar class used while closed. It starts as "d-none" so the sidebar is simply hidden
        /// on load; after the first toggle it becomes a slide-out animation.
        /// </summary>
        public string CurrClass = "d-none";

        /// <summary>
        /// Loading starts true, which disables the inputs and shows the spinner instead of cards
        /// until the first list has loaded. OrderBy true means descending, which is the reverse of
        /// the loaded order.
        /// </summary>
        public bool Loading = true, DropdownLangVisible, SortDropdownVisible, OrderBy;

        /// <summary>
        /// Every loaded family in source order. ApplyFilter copies from this list each time and
        /// never changes it.
        /// </summary>
        public List<Tuple<string, DisplayVariant>> OriginalVariants = new();

        /// <summary>
        /// Working list of families that pass the current filters and are not yet shown. It is null
        /// until the first render finishes loading data.
        /// </summary>
        public List<Tuple<string, DisplayVariant>> Variants;

        /// <summary>
        /// LanguageValue n selects Languages[n - 1]; 0 means any language. Entries are subset keys
        /// matched against each family's Variants dictionary keys.
        /// </summary>
        public List<string> Languages = new()
            {
                "arabic",
                "bengali",
                "chinese-simplified",
                "chinese-hongkong",
                "chinese-traditional",
                "cyrillic",
                "cyrillic-ext",
                "devanagari",
                "greek",
                "greek-ext",
                "gujarati",
                "gurmukhi",
                "hebrew",
                "japanese",
                "kannada",
                "khmer",
                "korean",
                "latin",
                "latin-ext",
                "malayalam",
                "myanmar",
                "oriya",
                "sinhala",
                "tamil",
                "telugu",
                "thai",
                "tibetan",
                "vietnamese",
             };

        /// <summary>
        /// Families already rendered as cards. TakeMore appends to it, and ApplyFilter empties it.
        /// </summary>
        public List<Tuple<string, DisplayVariant>> InfiniteVariants = new();

        /// <summary>
        /// Used by ResetSample and as the card text whenever Data.CurrText is null or whitespace.
        /// </summary>
        public string DefaultText = "The quick brown fox jumps over the lazy dog";

        /// <summary>
        /// Search text currently applied; the search input writes to BufferedSearchText instead.
        /// </summary>
        public string SearchValue = "";

        /// <summary>
        /// Card preview size in pixels, bound to the 15–40 range slider and applied to every card
        /// on the next render.
        /// </summary>
        public int FontSize = 30;

        /// <summary>
        /// Applies a language choice (0 for any, n for Languages[n - 1]) and reruns the whole
        /// filter before closing the dropdown.
        /// </summary>
        public async void SetLanguage(int option)
        {
            LanguageValue = option;
            await ApplyFilter();
            DropdownLangVisible = false;
        }

        /// <summary>
        /// False restores the loaded order and true reverses it; the list is rebuilt from
        /// OriginalVariants each time, so repeated calls do not compound.
        /// </summary>
        public async Task SetOrder(bool val)
        {
            OrderBy = val;
            await ApplyFilter();
            SortDropdownVisible = false;
        }

        /// <summary>
        /// Applies a preset from the dropdown at once, skipping the debounce. It updates the input
        /// buffer and the shared text, then persists preferences.
        /// </summary>
        public async Task SetText(string text)
        {
            BufferedSampleText = text;
            Data.CurrText = BufferedSampleText;
            DropdownVisible = false;
            Data.UpdatePreferences(localStorage);
        }

        /// <summary>
        /// Applied minimum style count: only families whose first Variants value exceeds this
        /// number are kept. It is copied from BufferedStyles after the slider settles.
        /// </summary>
        public int TotalStyles;

        /// <summary>
        /// TotalVariants is the match count shown as "N families", taken before any families are
        /// moved to InfiniteVariants.
        /// </summary>
        public int CategoryValue, LanguageValue, TotalVariants;

        /// <summary>
        /// FullyLoaded becomes true after the first data load, so "No fonts found." cannot appear
        /// before any list exists.
        /// </summary>
        public bool DropdownVisible, FullyLoaded;

        /// <summary>
        /// Live slider value, 0–17. The label shows it as "≥ n+1", which matches the strict "&gt;
        /// TotalStyles" test once it is applied.
        /// </summary>
        public int BufferedStyles;

        /// <summary>
        /// Receives every keystroke from the search box; OnUserFinishSearch copies it into
        /// SearchValue after a 100 ms pause.
        /// </summary>
        public string BufferedSearchText { get; set; } = "";

        /// <summary>
        /// Receives sample-text keystrokes. It is seeded from Data.CurrText after preferences are
        /// restored, and copied back to Data after a pause.
        /// </summary>
        public string BufferedSampleText = "";

        /// <summary>
        /// Builds the stylesheet link for one family id. For example, id "abel" gives the base URL
        /// followed by "/css?family=abel&amp;display=fallback". The id is inserted as given.
        /// </summary>
        public string GetCSSUrl(string id)
        {
            return EnvVars.GetBaseUrl() + "/css?family=" + id + "&display=fallback";
        }

        /// <summary>
        /// One-shot 100 ms debounce timers, one each for search, sample text and the style slider.
        /// They are created on first render.
        /// </summary>
        Timer searchTimer, sampleTimer, styleTimer;

        /// <summary>
        /// Title-cases a phrase: lowercases it, splits on single spaces and upper-cases each word's
        /// first character. For example, "cyrillic extended" becomes "Cyrillic Extended".
        /// </summary>
        private string UppercaseFirst(string str)
        {
            string[] words = str.ToLower().Split(' ');

            for (int i = 0; i < words.Length; i++)
            {
                // Indexes the first character directly, so each word must be non-empty; the
                // language names passed in never contain doubled spaces.
                words[i] = words[i][0].ToString().ToUpper() + words[i].Substring(1);
            }

            return string.Join(" ", words);
        }

        /// <summary>
        /// Turns a language key into a display label: "greek-ext" gives "Greek Extended",
        /// "chinese-simplified" gives "Chinese (Simplified)", and "latin" gives "Latin".
        /// </summary>
        public string ParseStr(string str)
        {
            string[] parts = str.Split("-");
            string text = "";

            // Checked before the general hyphen case, so "-ext" keys are not rendered as "Cyrillic
            // (Ext)".
            if (str.Contains("-ext"))
            {
                text = str.Replace("-ext", " extended");
                text = UppercaseFirst(text);
            } 
            
            else if (parts.Length > 1)
            {
                // Only the first two hyphen parts are used. For "chinese-hongkong" this builds
                // "Chinese (Hongkong)", and the next line turns it into "Chinese (Hong Kong)".
                text = UppercaseFirst(parts[0]) + " (" + UppercaseFirst(parts[1]) + ")";
                text = text.Replace("Hongkong", "Hong Kong");
            }

            else
            {
                text = UppercaseFirst(str);
            }

            return text;
        }

        /// <summary>
        /// Expects "true" or "false" (case-insensitive), since bool.Parse throws on anything else.
        /// Stores the flag and persists preferences.
        /// </summary>
        public async Task DarkModeToggle(string val)
        {
            Data.IsDarkMode = bool.Parse(val);
            Data.UpdatePreferences(localStorage);
        }

        /// <summary>
        /// Rebuilds the result set from scratch: copy the loaded list, reverse it if descending,
        /// keep one category, keep families above the style threshold, keep one language subset,
        /// then let Search apply the name filter and load the first page.
        /// </summary>
        public async Task ApplyFilter()
        {
            // Clearing InfiniteVariants removes all displayed cards, so the new result set is
            // shown from its first page.
            Variants.Clear();
            InfiniteVariants.Clear();
            Variants.AddRange(OriginalVariants);

            // Reversing happens before filtering; the later Where calls keep relative order, so
            // the descending order survives.
            if (OrderBy)
            {
                Variants.Reverse();
            }

            // A CategoryValue outside 1..Categories.Count leaves the category filter off.
            if (CategoryValue > 0 && CategoryValue - 1 < Categories.Count)
            {
                Variants = Variants.Where(e => e.Item2.Category == Categories[CategoryValue - 1]).ToList();
            }

            // Uses the first entry of each family's Variants dictionary as its style count. With
            // TotalStyles 3, a family whose count is 3 is dropped and one with 4 is kept; at 0,
            // every family with at least one style passes.
            Variants = Variants.Where(e => e.Item2.Variants.First().Value > TotalStyles).ToList();

            // A family passes when its Variants dictionary has the chosen subset as a key. For
            // example, LanguageValue 18 selects "latin".
            if (LanguageValue != 0)
            {
                Variants = Variants.Where(e => e.Item2.Variants.Keys.Contains(Languages[LanguageValue - 1])).ToList();
            }
            
            // Renders the filtered state first; Search then narrows further and renders again.
            await InvokeAsync(StateHasChanged);
            await Search();
        }

        /// <summary>
        /// Puts back the default pangram in both the input buffer and the shared text, then
        /// persists it.
        /// </summary>
        public async Task ResetSample()
        {
            Data.CurrText = DefaultText;
            BufferedSampleText = DefaultText;
            Data.UpdatePreferences(localStorage);
        }

        /// <summary>
        /// Clears both the applied and the buffered search text, then refilters so every family
        /// matching the other filters returns.
        /// </summary>
        public void ResetSearch()
        {
            SearchValue = "";
            BufferedSearchText = "";
            ApplyFilter();
        }

       /// <summary>
       /// Case-insensitive substring match on FamilyName over the list ApplyFilter has just built,
       /// so it must run after ApplyFilter. An empty SearchValue matches every name, and "rob"
       /// would match "Roboto".
       /// </summary>
       public async Task Search()
        {
            Loading = true;
            // Forces the following TakeMore to take a full first page of 18.
            FirstRun = true;
            
            Variants = Variants.Where(e => e.Item2.FamilyName.ToLower().Contains(SearchValue.ToLower())).ToList();
            // Counted before TakeMore removes entries, so the number covers all matches, not just
            // the ones still queued.
            TotalVariants = Variants.Count;
            
            // Moves up to 18 matches into InfiniteVariants; the rest stay in Variants for later
            // scroll loads.
            TakeMore();

            FirstRun = false;
            Loading = false;
            await InvokeAsync(StateHasChanged);
        }

        public List<Tuple<string, DisplayVariant>> Filter(List<Tuple<string, DisplayVariant>> curr)
        {
            return new();
        }
        /// <summary>
        /// All setup runs after the first render: it restores preferences, creates the debounce
        /// timers and loads the family map, then turns Loading off so the next render shows inputs
        /// and the infinite-scroll area.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Restored before BufferedSampleText is seeded below, so the sample input shows
                // the saved text.
                Data.RestorePreferences(localStorage);

                // Each keystroke restarts a timer, so the handler fires once, 100 ms after the
                // last key.
                searchTimer = new Timer(100);
                searchTimer.Elapsed += OnUserFinishSearch;
                // AutoReset false makes each timer fire once per restart instead of repeatedly.
                searchTimer.AutoReset = false;

                sampleTimer = new Timer(100);
                sampleTimer.Elapsed += OnUserFinishSample;
                sampleTimer.AutoReset = false;

                styleTimer = new Timer(100);
                styleTimer.Elapsed += OnUserFinishStyle;
                styleTimer.AutoReset = false;

                Dictionary<string, DisplayVariant> vars = new();

                bool USE_CACHE = false;

                // A non-empty cascaded map is taken as-is and skips the network request.
                if (CachedVariants != null && CachedVariants.Count > 0)
                {
                    vars = CachedVariants;
                    USE_CACHE = true;
                }

                if (!USE_CACHE)
                {
                    // Fetches the family map from the app's own "list" endpoint and deserializes
                    // it as a string-keyed map of DisplayVariant.
                    vars = JsonConvert.DeserializeObject<Dictionary<string, DisplayVariant>>(
                    await (navManager.BaseUri + "list").GetStringAsync());
                }

                // Pairs each family key (the id used in the CSS URL and the /family/ link) with
                // its data, keeping the map's enumeration order.
                Variants = vars.Select(x => new Tuple<string, DisplayVariant>(x.Key, x.Value)).ToList();

                // A separate list, so later in-place changes to Variants do not alter the loaded
                // set.
                OriginalVariants = new();
                OriginalVariants.AddRange(Variants);

                TotalVariants = Variants.Count;
                // InfiniteVariants is still empty here. Cards appear once TakeMore runs from the
                // scroll observer, and because FirstRun is still true, that first call takes 18.
                BufferedSampleText = Data.CurrText;
                Loading = false;

                await InvokeAsync(StateHasChanged);
                FullyLoaded = true;
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Pages families from the front of Variants into InfiniteVariants: 18 on a first run, 6 on
        /// each later call. Calling it with Variants empty changes nothing.
        /// </summary>
        public void TakeMore()
        {
            // FirstRun is cleared right away, so only one call per result set gets the larger
            // page.
            int amount = FirstRun ? 18 : 6;
            FirstRun = false;

            // Take is materialized with ToList before the loop, because the loop removes from
            // Variants while iterating.
            foreach (var variant in Variants.Take(amount).ToList())
            {
                InfiniteVariants.Add(variant);
                // Removing index 0 each time matches Take's front-to-back order, so the same items
                // that were added are the ones removed.
                Variants.RemoveAt(0);
            }
        }

        /// <summary>
        /// Restarting the timer on each key release delays the search until typing pauses for 100
        /// ms.
        /// </summary>
        private void HandleKeyUpSearch(KeyboardEventArgs e)
        {
            searchTimer.Stop();
            searchTimer.Start();
        }

        private void HandleKeyUpSample(KeyboardEventArgs e)
        {
            sampleTimer.Stop();
            sampleTimer.Start();
        }

        /// <summary>
        /// Called from the slider's oninput, so dragging through values triggers only one refilter
        /// once it settles.
        /// </summary>
        private void HandleKeyUpStyle()
        {
            styleTimer.Stop();
            styleTimer.Start();
        }

        /// <summary>
        /// Timer events arrive on a thread-pool thread, so the work is marshalled through
        /// InvokeAsync onto the component's renderer context before touching state.
        /// </summary>
        private void OnUserFinishSearch(Object source, ElapsedEventArgs e)
        {
            InvokeAsync(async () =>
            {
                // Skips a refilter when the text did not change, for example after arrow or shift
                // key releases.
                if (SearchValue != BufferedSearchText)
                {
                    SearchValue = BufferedSearchText;
                    await ApplyFilter();
                    StateHasChanged();
                }
            });
        }
        private void OnUserFinishStyle(Object source, ElapsedEventArgs e)
        {
            InvokeAsync(async () =>
            {
                // Refilters only when the settled slider value differs from the applied threshold.
                if (TotalStyles != BufferedStyles)
                {
                    TotalStyles = BufferedStyles;
                    await ApplyFilter();
                    StateHasChanged();
                }
            });
        }

        private void OnUserFinishSample(Object source, ElapsedEventArgs e)
        {
            InvokeAsync(async () =>
            {
                // Only sample text is persisted here. No refilter is needed, because cards read
                // Data.CurrText directly when rendering.
                if (Data.CurrText != BufferedSampleText)
                {
                    Data.CurrText = BufferedSampleText;
                    Data.UpdatePreferences(localStorage);
                    StateHasChanged();
                }
            });
        }

        /// <summary>
        /// Emits the page as a render tree: title and meta markup, the filter sidebar, the control
        /// row, the sort and display options, the family count, and the infinite-scroll card grid
        /// or a spinner.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<title>Bunny Fonts | Explore Faster & GDPR friendly Fonts</title>\n<meta name=\"description\" content=\"Bunny Fonts help make the internet faster, safer and GDPR compliant!\">\n\n");

            // Filter sidebar
            builder.OpenElement(1, "div");
            // The open state uses a slide-in animation; closed uses CurrClass, which is hidden on
            // first load and a slide-out after any toggle.
            builder.AddAttribute(2, "class", "sidebar animate__animated " + (SidebarOpen ? "animate__slideInRight" : CurrClass));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex justify-content-between");
            builder.AddMarkupContent(5, "<h3>Filters</h3>\n");
            builder.OpenElement(6, "h3");
            builder.AddAttribute(7, "class", "close-btn");
            // The close button only clears SidebarOpen. CurrClass keeps whatever value it already
            // has.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SidebarOpen = false; }));
            builder.AddMarkupContent(9, "<i class=\"fal fa-times\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n");

            builder.OpenElement(11, "p");
            builder.AddAttribute(12, "class", "subheader");
            // For example, slider 0 shows "all" and slider 3 shows "≥ 4", matching the "> 3"
            // filter in ApplyFilter.
            builder.AddContent(13, "# of Styles (" + (BufferedStyles == 0 ? "all" : "≥ " + (BufferedStyles + 1)) + ")");
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n");

            builder.OpenElement(15, "input");
            builder.AddAttribute(16, "class", "form-control main-input custom-slider style-slider");
            builder.AddAttribute(17, "type", "range");
            builder.AddAttribute(18, "step", "1");
            builder.AddAttribute(19, "min", "0");
            // The maximum of 17 caps the threshold at "≥ 18" styles.
            builder.AddAttribute(20, "max", "17");
            builder.AddAttribute(21, "value", BufferedStyles);
            builder.AddAttribute(22, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                // The range input reports its value as a string, parsed here into the buffer
                // before the debounce timer restarts.
                BufferedStyles = int.Parse(e.Value.ToString());
                HandleKeyUpStyle();
            }));
            builder.CloseElement();

            builder.AddMarkupContent(23, "\n<p></p>\n<p class=\"subheader\" style=\"padding-bottom: 5px;\">Category</p>\n");

            // Card index equals the CategoryValue it selects, so entries 1 to 5 must stay in the
            // same order as Categories. Style is null for "All", which then gets no style
            // attribute.
            var categoryCards = new (string Label, string Style)[]
            {
                ("All", null),
                ("Serif", "font-family: 'Aleo', serif;"),
                ("Sans-Serif", "font-family: 'Alata', sans-serif;"),
                ("Display", "font-family: 'Abril Fatface', display;"),
                ("Handwriting", "font-family: 'Allison', handwriting;"),
                ("Monospace", "font-family: 'Courier Prime', monospace;"),
            };

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row px-2");
            for (int i = 0; i < categoryCards.Length; i++)
            {
                // Copies the loop index so each click handler captures its own value; capturing i
                // would give every handler the final loop value.
                int category = i;
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "col-6 px-2");
                builder.OpenElement(28, "div");
                if (categoryCards[i].Style != null)
                {
                    builder.AddAttribute(29, "style", categoryCards[i].Style);
                }
                // Highlights the card whose index equals the current CategoryValue.
                builder.AddAttribute(30, "class", "sidebar-card " + (CategoryValue == category ? "selected-card" : ""));
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    CategoryValue = category;
                    // The refilter is not awaited, so the click handler returns before filtering
                    // finishes; ApplyFilter re-renders on its own.
                    ApplyFilter();
                }));
                builder.AddContent(32, categoryCards[i].Label);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(33, "\n<p></p>\n<p class=\"subheader\" style=\"padding-bottom: 5px;\">Language (subset)</p>\n");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "input-group");
            builder.OpenElement(36, "button");
            builder.AddAttribute(37, "class", "form-control text-left sidebar-dropdown sort-input");
            builder.AddAttribute(38, "type", "button");
            // Shows the selected subset's formatted name, or "Any Language" for 0.
            builder.AddContent(39, LanguageValue == 0 ? "Any Language" : ParseStr(Languages[LanguageValue - 1]));
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "input-group-append");
            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "class", "btn custom-btn btn-drop dropdown-toggle");
            builder.AddAttribute(44, "type", "button");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { DropdownLangVisible = !DropdownLangVisible; }));
            builder.CloseElement();

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "dropdown-menu dropdown-menu-right " + (DropdownLangVisible ? "d-block" : ""));
            builder.OpenElement(48, "a");
            builder.AddAttribute(49, "class", "dropdown-item");
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SetLanguage(0); }));
            builder.AddContent(51, "Any Language");
            builder.CloseElement();
            for (int i = 0; i < Languages.Count; i++)
            {
                // Dropdown option n maps to Languages[n - 1]; the copy gives each handler its own
                // value, and 0 is left for the "Any Language" item above.
                int option = i + 1;
                builder.OpenElement(52, "a");
                builder.AddAttribute(53, "class", "dropdown-item");
                builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SetLanguage(option); }));
                builder.AddContent(55, ParseStr(Languages[i]));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(56, "\n");

            // Main area
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "container");

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "row");

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "col-md-2 switch-area col-6");
            builder.AddMarkupContent(63, "<p class=\"subheader\">Search</p>\n");
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "input-group");
            builder.OpenElement(66, "input");
            builder.AddAttribute(67, "class", "form-control main-input");
            builder.AddAttribute(68, "disabled", Loading);
            builder.AddAttribute(69, "type", "text");
            builder.AddAttribute(70, "autocorrect", "off");
            builder.AddAttribute(71, "autocapitalize", "off");
            builder.AddAttribute(72, "spellcheck", "false");
            builder.AddAttribute(73, "placeholder", "Search...");
            builder.AddAttribute(74, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUpSearch));
            // Two-way binding by hand: value shows the buffer, and the oninput binder writes each
            // edit back, separate from the onkeyup debounce.
            builder.AddAttribute(75, "value", BindConverter.FormatValue(BufferedSearchText));
            builder.AddAttribute(76, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => BufferedSearchText = value, BufferedSearchText));
            // Tells the renderer this binder updates the element's value, so it can keep the DOM
            // value in step with the field.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(77, "\n<div class=\"input-group-append\"><button aria-label=\"Search\" class=\"btn custom-btn btn-search sort-input\" type=\"button\"></button></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(78, "\n");

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "switch-area col-6 d-md-none");
            builder.AddMarkupContent(81, "<p class=\"subheader\">Filters</p>\n");
            // The mobile copy of the filter toggle; passing true adds an aria-label to its arrow
            // button.
            BuildFilterToggle(builder, true);
            builder.CloseElement();

            builder.AddMarkupContent(82, "\n");

            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "col-md-5 switch-area col-12");
            builder.AddMarkupContent(85, "<p class=\"subheader\">Sample Text</p>\n");
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "input-group");
            builder.OpenElement(88, "input");
            builder.AddAttribute(89, "class", "form-control main-input");
            builder.AddAttribute(90, "disabled", Loading);
            builder.AddAttribute(91, "type", "text");
            builder.AddAttribute(92, "placeholder", "The quick brown...");
            builder.AddAttribute(93, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUpSample));
            // Bound to the buffer, not Data.CurrText, so cards only change after the sample timer
            // fires.
            builder.AddAttribute(94, "value", BindConverter.FormatValue(BufferedSampleText));
            builder.AddAttribute(95, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => BufferedSampleText = value, BufferedSampleText));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "input-group-append");
            builder.OpenElement(98, "button");
            builder.AddAttribute(99, "aria-label", "Sample Texts");
            builder.AddAttribute(100, "class", "btn custom-btn btn-drop dropdown-toggle");
            builder.AddAttribute(101, "type", "button");
            builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { DropdownVisible = !DropdownVisible; }));
            builder.CloseElement();

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "dropdown-menu " + (DropdownVisible ? "d-block" : ""));
            // Each dictionary key becomes a small header, followed by one item per sample string.
            foreach (var group in SampleTexts)
            {
                builder.OpenElement(105, "small");
                builder.AddAttribute(106, "class", "dropdown-item dropdown-custom-header");
                builder.AddContent(107, group.Key);
                builder.CloseElement();
                foreach (var sample in group.Value)
                {
                    builder.OpenElement(108, "a");
                    builder.AddAttribute(109, "class", "dropdown-item");
                    // Each item captures its own sample string, so clicking applies that exact
                    // text.
                    builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetText(sample)));
                    builder.AddContent(111, sample);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(112, "\n");

            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "col-md-3 switch-area d-none d-md-block");
            builder.AddMarkupContent(115, "<p class=\"subheader\">Font Size</p>\n");
            builder.OpenElement(116, "div");
            builder.AddAttribute(117, "class", "input-group");
            builder.OpenElement(118, "input");
            builder.AddAttribute(119, "class", "form-control main-input custom-slider");
            builder.AddAttribute(120, "disabled", Loading);
            builder.AddAttribute(121, "type", "range");
            builder.AddAttribute(122, "step", "1");
            builder.AddAttribute(123, "min", "15");
            builder.AddAttribute(124, "max", "40");
            builder.AddAttribute(125, "value", BindConverter.FormatValue(FontSize));
            // Binds straight to FontSize without a debounce, so card text resizes on every slider
            // movement.
            builder.AddAttribute(126, "oninput", EventCallback.Factory.CreateBinder(this, (int value) => FontSize = value, FontSize));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "class", "input-group-append");
            builder.OpenElement(129, "button");
            builder.AddAttribute(130, "class", "btn custom-btn btn-font-size dropdown-toggle");
            builder.AddAttribute(131, "type", "button");
            // Label on the button next to the slider showing the current size, e.g. "30 px".
            builder.AddContent(132, FontSize + " px");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(133, "\n");

            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "col-md-2 switch-area d-none d-md-block");
            builder.AddMarkupContent(136, "<p class=\"subheader\">Filters</p>\n");
            BuildFilterToggle(builder, false);
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(137, "\n<div class=\"d-none d-md-block\"><br></div>\n");

            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "row filter-options d-none d-md-block");
            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "class", "col-md-4 offset-md-8 col-sm-4 offset-sm-8");
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "row");

            builder.OpenElement(144, "div");
            builder.AddAttribute(145, "class", "col-md-6 switch-area");
            builder.AddMarkupContent(146, "<p class=\"subheader\">Display</p>\n");
            builder.OpenElement(147, "div");
            builder.AddAttribute(148, "class", "btn-group d-flex");
            builder.OpenElement(149, "button");
            builder.AddAttribute(150, "type", "button");
            // The grid and list buttons only switch ListBy; ColSize then changes each card's
            // column width on the next render.
            builder.AddAttribute(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ListBy = false; }));
            builder.AddAttribute(152, "class", "btn btn-sm w-100 btn-custom " + (!ListBy ? "active-btn" : ""));
            builder.AddMarkupContent(153, "<i class=\"fad fa-th-large\"></i>");
            builder.CloseElement();
            builder.AddMarkupContent(154, "\n");
            builder.OpenElement(155, "button");
            builder.AddAttribute(156, "type", "button");
            builder.AddAttribute(157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ListBy = true; }));
            builder.AddAttribute(158, "class", "btn btn-sm w-100 btn-custom " + (ListBy ? "active-btn" : ""));
            builder.AddMarkupContent(159, "<i class=\"fad fa-bars\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(160, "\n");

            builder.OpenElement(161, "div");
            builder.AddAttribute(162, "class", "col-md-6 col-sm-6 switch-area");
            builder.AddMarkupContent(163, "<p class=\"subheader\">Sort By</p>\n");
            builder.OpenElement(164, "div");
            builder.AddAttribute(165, "class", "input-group");
            builder.OpenElement(166, "button");
            builder.AddAttribute(167, "class", "form-control main-input sort-input text-left");
            builder.AddAttribute(168, "type", "button");
            // The desktop sort button only shows the current direction; changes go through the
            // dropdown below.
            builder.AddContent(169, OrderBy ? "Desc." : "Asc.");
            builder.CloseElement();
            // The desktop copy of the sort menu; the class string ends with a space so "d-block"
            // can be appended.
            BuildSortDropdown(builder, "dropdown-menu ");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(170, "\n<hr>\n");

            builder.OpenElement(171, "div");
            builder.AddAttribute(172, "class", "row d-md-none");
            builder.OpenElement(173, "div");
            builder.AddAttribute(174, "class", "col-7");
            builder.OpenElement(175, "p");
            builder.AddAttribute(176, "class", "families mobile-families");
            // Uses the singular only for exactly one family; zero shows "0 families".
            builder.AddContent(177, TotalVariants == 1 ? "1 family" : $"{TotalVariants} families");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(178, "div");
            builder.AddAttribute(179, "class", "col-5");
            builder.OpenElement(180, "div");
            builder.AddAttribute(181, "class", "switch-area");
            builder.OpenElement(182, "div");
            builder.AddAttribute(183, "class", "input-group");
            builder.OpenElement(184, "input");
            builder.AddAttribute(185, "class", "form-control main-input sort-input");
            builder.AddAttribute(186, "type", "text");
            builder.AddAttribute(187, "value", OrderBy ? "Descending" : "Ascending");
            builder.CloseElement();
            // Mobile copy of the sort menu, aligned right. Both copies read the same
            // SortDropdownVisible flag.
            BuildSortDropdown(builder, "dropdown-menu dropdown-menu-right ");
            builder.CloseElement();
            builder.AddMarkupContent(188, "\n<br>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(189, "\n");

            builder.OpenElement(190, "p");
            builder.AddAttribute(191, "class", "families d-none d-md-block");
            builder.AddContent(192, TotalVariants == 1 ? "1 family" : $"{TotalVariants} families");
            builder.CloseElement();

            builder.AddMarkupContent(193, "\n");

            // Font cards
            builder.OpenElement(194, "div");
            builder.AddAttribute(195, "class", "row");
            // While loading, a spinner is shown and no infinite-scroll component exists, so no
            // page loads can fire before Variants is ready.
            if (!Loading)
            {
                builder.OpenComponent<InfiniteScroll>(196);
                builder.AddAttribute(197, "ObserverTargetId", "observerTarget");
                // Each time the observer reports the target reached, the next page of 6 (or 18 on
                // a fresh result set) is appended.
                builder.AddAttribute(198, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, _ => TakeMore()));
                builder.AddAttribute(199, "ChildContent", (RenderFragment)(content =>
                {
                    foreach (var variant in InfiniteVariants)
                    {
                        // The same first Variants value that ApplyFilter filters on is shown as
                        // the style count.
                        int styles = variant.Item2.Variants.First().Value;

                        content.OpenElement(200, "link");
                        // Each card adds its own stylesheet link for that family, so fonts are
                        // requested only for families that have been paged in.
                        content.AddAttribute(201, "href", GetCSSUrl(variant.Item1));
                        content.AddAttribute(202, "rel", "stylesheet");
                        content.AddAttribute(203, "loading", "lazy");
                        content.CloseElement();
                        content.AddMarkupContent(204, "\n");

                        content.OpenElement(205, "div");
                        // For example, ColSize "4" gives "col-md-4" for grid mode, and "12" gives
                        // a full-width row in list mode.
                        content.AddAttribute(206, "class", "col-md-" + ColSize + " d-flex align-items-stretch");
                        content.OpenElement(207, "a");
                        content.AddAttribute(208, "href", "/family/" + variant.Item1);
                        content.AddAttribute(209, "class", "card-link");
                        content.OpenElement(210, "div");
                        content.AddAttribute(211, "class", "card-new font-card animate__animated animate__fadeIn");

                        content.OpenElement(212, "div");
                        content.AddAttribute(213, "class", "d-flex justify-content-between");
                        content.OpenElement(214, "div");
                        content.AddAttribute(215, "class", "family");
                        content.OpenElement(216, "h3");
                        content.AddContent(217, variant.Item2.FamilyName);
                        content.CloseElement();
                        content.CloseElement();
                        content.AddMarkupContent(218, "\n");
                        content.OpenElement(219, "div");
                        content.AddAttribute(220, "class", "styles");
                        content.AddContent(221, styles + (styles == 1 ? " style" : " styles"));
                        content.CloseElement();
                        content.CloseElement();
                        content.AddMarkupContent(222, "\n");

                        content.OpenElement(223, "div");
                        content.AddAttribute(224, "class", "card-main");
                        // Falls back to AdobeBlank while the family's stylesheet loads.
                        content.AddAttribute(225, "style", "font-family: '" + variant.Item2.FamilyName + "', AdobeBlank;");
                        content.OpenElement(226, "span");
                        content.AddAttribute(227, "class", "demo-text");
                        content.AddAttribute(228, "style", "font-size: " + FontSize + "px;");
                        // Whitespace-only or empty sample text falls back to the default pangram
                        // instead of rendering an empty card.
                        content.AddContent(229, string.IsNullOrWhiteSpace(Data.CurrText) ? DefaultText : Data.CurrText);
                        content.CloseElement();
                        content.CloseElement();

                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                    }
                    // The observed target sits after the last card, so scrolling to the end of the
                    // list is what asks for more families.
                    content.AddMarkupContent(230, "<span id=\"observerTarget\"></span>");
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(231, "<div class=\"col-12\"><div class=\"card-new animate__animated animate__fadeIn\"><div class=\"card-main\"><h1 style=\"font-weight: 600; padding-bottom: 0; margin-bottom: 0;\"><i class=\"fad fa-spin fa-spinner-third\"></i></h1></div></div></div>");
            }

            // Shown once data has loaded and no card is displayed, for example when the filters
            // and search match nothing.
            if (FullyLoaded && InfiniteVariants.Count == 0)
            {
                builder.AddMarkupContent(232, "<div class=\"col-12\"><div class=\"card-new animate__animated animate__fadeIn\"><div class=\"card-main\"><h1 style=\"font-weight: 600; padding-bottom: 0; margin-bottom: 0;\">No fonts found.</h1></div></div></div>");
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the filter open/close control; it is used twice, as the mobile copy (labelArrow
        /// true) and the desktop copy.
        /// </summary>
        private void BuildFilterToggle(RenderTreeBuilder builder, bool labelArrow)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "input-group");
            // The handler is on the whole input group, so clicking either button toggles the
            // sidebar.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                SidebarOpen = !SidebarOpen;
                // After any toggle the closed state uses the slide-out animation instead of the
                // initial hidden class.
                CurrClass = "animate__animated animate__slideOutRight";
            }));
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "aria-label", "Toggle Filters");
            builder.AddAttribute(5, "class", "form-control main-input text-left");
            builder.AddAttribute(6, "disabled", Loading);
            builder.AddAttribute(7, "type", "button");
            builder.AddContent(8, SidebarOpen ? "Close" : "Open");
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "input-group-append");
            builder.OpenElement(12, "button");
            // Only the mobile copy gives the arrow button an accessible label.
            if (labelArrow)
            {
                builder.AddAttribute(13, "aria-label", "Toggle Filters");
            }
            builder.AddAttribute(14, "class", "btn custom-btn dropdown-toggle " + (SidebarOpen ? "left-arrow" : "right-arrow"));
            builder.AddAttribute(15, "type", "button");
            builder.AddAttribute(16, "disabled", Loading);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the sort-direction dropdown; menuClass sets alignment per copy. Choosing an
        /// option calls SetOrder, which refilters and closes the menu.
        /// </summary>
        private void BuildSortDropdown(RenderTreeBuilder builder, string menuClass)
        {
            builder.AddMarkupContent(0, "\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "input-group-append");
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "aria-label", "Sorting Options");
            builder.AddAttribute(5, "class", "btn custom-btn btn-drop dropdown-toggle");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SortDropdownVisible = !SortDropdownVisible; }));
            builder.AddAttribute(8, "disabled", Loading);
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n");
            builder.OpenElement(10, "div");
            // menuClass is expected to end with a space so "d-block" forms a separate class.
            builder.AddAttribute(11, "class", menuClass + (SortDropdownVisible ? "d-block" : ""));
            builder.OpenElement(12, "a");
            builder.AddAttribute(13, "class", "dropdown-item");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SetOrder(false); }));
            builder.AddContent(15, "Ascending");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n");
            builder.OpenElement(17, "a");
            builder.AddAttribute(18, "class", "dropdown-item");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SetOrder(true); }));
            builder.AddContent(20, "Descending");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Timers are created only after the first render, so the null-conditional calls cover
        /// disposal before that happens.
        /// </summary>
        void IDisposable.Dispose()
        {
            searchTimer?.Dispose();
            sampleTimer?.Dispose();
            styleTimer?.Dispose();
        }
    }
}

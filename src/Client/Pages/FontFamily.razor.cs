/*
 * Renders the detail page for one font family taken from the route. On initialization, the page
 * either takes a JSON snapshot persisted earlier in the session or builds one with FetchData.
 * FetchData reads the font list from a cascaded cache or the server, fetches attribution, and
 * produces a stylesheet query plus a map from style to weights. BuildRenderTree turns that
 * snapshot (PageData) into a header card, sample-text and size controls, and one preview row per
 * style and weight. Add and remove links edit the shared Data.SelectedVariants, notify the parent
 * through UpdateHandler, and save preferences. Typed sample text passes through a 300 ms debounce
 * timer before it becomes Data.CurrText.
 */
using static BrasaFen.Client.Program;
using BrasaFen.Client.Models;
using BrasaFen.Client.Shared;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Security.Cryptography;
using Flurl.Http;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using static BrasaFen.Services.Data;
using System.Text.Json;
using BrasaFen.Services;

namespace BrasaFen.Client.Pages
{
    [Route("/family/{Family}")]
    public class FontFamily : LayoutComponentBase, IDisposable{
        /// <summary>
        /// The title is rendered before the NotFound and FullyLoaded checks, so it shows in every
        /// state; it stays empty until OnInitializedAsync sets it.
        /// </summary>
        public string CurrentTitle = "";
        public string CurrentDesc = "";
        [Inject] Data Data { get; set; } = default!;
        [Inject] ISyncLocalStorageService localStorage { get; set; } = default!;
        [Inject] IJSRuntime JS { get; set; } = default!;
        /// <summary>
        /// PersistentComponentState carries the PageInfo string from one render pass to the next.
        /// When a persisted value exists, OnInitializedAsync uses it and skips FetchData entirely.
        /// </summary>
        [Inject] PersistentComponentState ApplicationState { get; set; } = default!;
        /// <summary>
        /// UpdateHandler is invoked after every add and remove. If no ancestor cascades a value, it
        /// stays the default EventCallback, and invoking it does nothing.
        /// </summary>
        [CascadingParameter]
        public EventCallback UpdateHandler { get; set; }
        /// <summary>
        /// FetchData reads from this cache instead of calling the "list" endpoint, but only when
        /// the cache is non-null and has at least one entry.
        /// </summary>
        [CascadingParameter]
        public Dictionary<string, DisplayVariant>? CachedVariants { get; set; }
        public Dictionary<string, Dictionary<string,List<int>>> SelectedVariants = new Dictionary<string, Dictionary<string, List<int>>>();
        private PersistingComponentStateSubscription _subscription;

        [Parameter]
        public string Family { get; set; }
        /// <summary>
        /// FontSize holds the preview size in pixels. It starts at 30, and the slider limits it to
        /// the range 15 to 40.
        /// </summary>
        public int FontSize = 30;
        /// <summary>
        /// FullyLoaded becomes true only at the end of OnInitializedAsync. Until then,
        /// BuildRenderTree renders only the title.
        /// </summary>
        public bool FullyLoaded = false;
        public bool NotFound = false;
        public string DefaultText = "The quick brown fox jumps over the lazy dog";
        /// <summary>
        /// The input's binder updates this buffer on every input event. The value reaches
        /// Data.CurrText only after the debounce timer elapses.
        /// </summary>
        public string BufferedSampleText = "";
        /// <summary>
        /// The timer is created on the first render, so it is null before that point. Dispose
        /// therefore uses a null-conditional call.
        /// </summary>
        System.Timers.Timer timer;
        private GroupedVariant PageData = new GroupedVariant();
        /// <summary>
        /// PageInfo holds the serialized GroupedVariant. It is kept as a string so it can be
        /// persisted as-is and deserialized into PageData.
        /// </summary>
        private string? PageInfo;

        [Inject] NavigationManager navManager { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "title");
            builder.AddContent(1, CurrentTitle);
            builder.CloseElement();

            // NotFound takes priority over every other state: the not-found component is the only
            // thing rendered after the title.
            if (NotFound)
            {
                builder.OpenComponent<NotFoundComponent>(2);
                builder.CloseComponent();
                return;
            }

            // While initialization is still running, nothing renders after the title.
            if (!FullyLoaded)
            {
                return;
            }

            builder.OpenElement(3, "meta");
            builder.AddAttribute(4, "name", "description");
            builder.AddAttribute(5, "content", CurrentDesc);
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container");

            //header card
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card-new animate__animated animate__fadeIn");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex justify-content-between");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "family");
            builder.OpenElement(14, "h3");
            builder.AddContent(15, PageData.CurrVariant.Category);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "styles");
            // The count shown is the value of the first entry in Variants. For example, a value of
            // 1 gives "1 style" and a value of 4 gives "4 styles". An empty Variants would make
            // First throw.
            int styleCount = PageData.CurrVariant.Variants.First().Value;
            builder.AddContent(18, styleCount.ToString() + (styleCount == 1 ? " style" : " styles"));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "card-main");
            builder.OpenElement(21, "h1");
            builder.AddAttribute(22, "style", "font-weight: 600;padding-bottom:0;margin-bottom:0;");
            builder.AddContent(23, PageData.CurrVariant.FamilyName);
            builder.CloseElement();
            // FetchData puts a placeholder here when the attribution request fails. This can
            // therefore be null only if the endpoint's JSON deserializes to null.
            if (PageData.CurrAttr != null)
            {
                builder.AddMarkupContent(24, "<br>\n");
                builder.OpenElement(25, "p");
                builder.AddAttribute(26, "class", "license-paragraph");
                builder.OpenElement(27, "a");
                builder.AddAttribute(28, "target", "_blank");
                builder.AddAttribute(29, "class", "license-url");
                builder.AddAttribute(30, "href", PageData.CurrAttr.LicenseUrl);
                builder.AddContent(31, PageData.CurrAttr.LicenseName);
                builder.CloseElement();
                builder.AddMarkupContent(32, "\n<br>\n");
                builder.AddContent(33, (MarkupString)Expr.Replace(System.Net.WebUtility.HtmlEncode(PageData.CurrAttr.Copyright), "<a target=\"_blank\" class=\"license-url\" href=\"$1\">$1</a>"));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            //sample text & font size card
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "card-new animate__animated animate__fadeIn");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "row");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-md-6 switch-area");
            builder.OpenElement(40, "p");
            builder.AddAttribute(41, "class", "subheader");
            builder.AddContent(42, "Sample Text \u00A0");
            builder.OpenElement(43, "a");
            builder.AddAttribute(44, "class", "reset-link");
            // The reset link calls ResetSample, which changes the text immediately without going
            // through the debounce timer.
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetSample));
            builder.AddMarkupContent(46, "<i class=\"fa-solid fa-arrow-rotate-right\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(47, "input");
            builder.AddAttribute(48, "class", "form-control custom-input");
            builder.AddAttribute(49, "type", "text");
            builder.AddAttribute(50, "placeholder", "The quick brown fox...");
            // The input event fires before keyup, so BufferedSampleText already holds the new text
            // when the key-up handler restarts the timer.
            builder.AddAttribute(51, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUpSample));
            builder.AddAttribute(52, "value", BindConverter.FormatValue(BufferedSampleText));
            builder.AddAttribute(53, "oninput", EventCallback.Factory.CreateBinder(this, value => BufferedSampleText = value, BufferedSampleText));
            // This marks "value" as an attribute the element itself updates, so diffing keeps the
            // value the user is typing instead of overwriting it.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "col-md-6 switch-area");
            builder.AddMarkupContent(56, "<p class=\"subheader\">Font Size</p>\n");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "input-group");
            builder.OpenElement(59, "input");
            builder.AddAttribute(60, "class", "form-control main-input custom-slider family-slider");
            builder.AddAttribute(61, "type", "range");
            builder.AddAttribute(62, "step", "1");
            builder.AddAttribute(63, "min", "15");
            builder.AddAttribute(64, "max", "40");
            builder.AddAttribute(65, "value", BindConverter.FormatValue(FontSize));
            // The binder converts the slider's string value to an int on each input event. The
            // button below shows the current value followed by " px".
            builder.AddAttribute(66, "oninput", EventCallback.Factory.CreateBinder(this, value => FontSize = value, FontSize));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "input-group-append");
            builder.OpenElement(69, "button");
            builder.AddAttribute(70, "class", "btn custom-btn btn-font-size family-slider dropdown-toggle");
            builder.AddAttribute(71, "type", "button");
            builder.AddContent(72, FontSize);
            builder.AddContent(73, " px");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // This stylesheet link requests every weight and style listed in FontQuery, so the
            // preview rows can draw in the family's own font.
            builder.OpenElement(74, "link");
            builder.AddAttribute(75, "href", PageData.FontQuery);
            builder.AddAttribute(76, "rel", "stylesheet");
            builder.CloseElement();

            //variants card
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "card-new animate__animated animate__fadeIn");
            // Each style maps to the full weight list, so the number of rows is the number of
            // styles times the number of weights; for example, 2 styles and 3 weights give 6 rows.
            foreach (KeyValuePair<string, List<int>> style in PageData.Pairs)
            {
                foreach (int wght in PageData.Pairs[style.Key])
                {
                    builder.OpenElement(79, "div");
                    builder.AddAttribute(80, "class", "font-display-group");
                    builder.OpenElement(81, "div");
                    builder.AddAttribute(82, "class", "d-flex justify-content-between");
                    builder.OpenElement(83, "span");
                    builder.AddContent(84, UppercaseFirst(style.Key));
                    builder.AddContent(85, " ");
                    builder.AddContent(86, wght);
                    builder.CloseElement();
                    if (!HasBeenAdded(style.Key, wght))
                    {
                        builder.OpenElement(87, "a");
                        builder.AddAttribute(88, "class", "add-btn");
                        // In C#, the foreach variables are fresh on each iteration, so every
                        // lambda captures its own style and weight and each link acts on its own
                        // row.
                        builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => AddFont(style.Key, wght)));
                        builder.AddContent(90, "Add variant");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(91, "a");
                        builder.AddAttribute(92, "class", "add-btn");
                        builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => RemoveFont(style.Key, wght)));
                        builder.AddContent(94, "Remove");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.OpenElement(95, "span");
                    // The family name comes first in the font stack, with AdobeBlank as the
                    // fallback. The row's style and weight and the current FontSize are applied
                    // inline.
                    builder.AddAttribute(96, "style", "display:inline-block;padding-top:10px;font-family:\"" + PageData.CurrVariant.FamilyName + "\", AdobeBlank; font-style:" + style.Key + "; font-weight:" + wght.ToString() + "; font-size: " + FontSize.ToString() + "px;");
                    // A null or whitespace-only shared text falls back to DefaultText.
                    builder.AddContent(97, string.IsNullOrWhiteSpace(Data.CurrText) ? DefaultText : Data.CurrText);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Lowercases the input, splits it on single spaces and capitalizes the first character of
        /// each word; for example, "sans serif" becomes "Sans Serif". An empty word, such as one
        /// produced by two spaces in a row or by an empty input, makes the indexing throw.
        /// </summary>
        private string UppercaseFirst(string str)
        {
            string[] words = str.ToLower().Split(' ');

            for (int i = 0; i < words.Length; i++)
            {
                words[i] = words[i][0].ToString().ToUpper() + words[i].Substring(1);
            }

            return string.Join(" ", words);
        }
        /// <summary>
        /// Sets both the shared text and the input buffer, so the box and the previews agree, and
        /// then saves preferences.
        /// </summary>
        public async Task ResetSample()
        {
            Data.CurrText = DefaultText;
            BufferedSampleText = DefaultText;
            Data.UpdatePreferences(localStorage);
        }
        /// <summary>
        /// Returns the serialized GroupedVariant. When the family is not in the list, the object is
        /// serialized without a CurrVariant being set; OnInitializedAsync treats a null CurrVariant
        /// as not found.
        /// </summary>
        public async Task<string> FetchData(string family)
        {
            //fonts
            GroupedVariant toReturn = new GroupedVariant();
            Dictionary<string, DisplayVariant> fonts = new Dictionary<string, DisplayVariant>();
            bool IsCached = false;
            // A non-empty cascaded cache is used in place of fetching the list; the entry taken from
            // it is copied below, so the edits stay on this page.
            if (CachedVariants != null && CachedVariants.Count > 0)
            {
                fonts = CachedVariants;
                IsCached = true;
            }

            if (IsCached == false)
            {
                // The list is fetched with Flurl from the app's base URI and deserialized by
                // Newtonsoft.Json into a dictionary keyed by family.
                fonts = JsonConvert.DeserializeObject<Dictionary<string, DisplayVariant>>(
                    await (navManager.BaseUri + "list").GetStringAsync()
                );
            }
            if (fonts!.ContainsKey(family))
            {
                // The query starts as the base URL plus "/css?family=", the family name and a
                // colon; the loop below appends the weight tokens.
                toReturn.FontQuery = EnvVars.GetBaseUrl() + "/css?family=" + family + ":";
                // The copy is made by a JSON round trip, so nested lists such as Styles are new
                // objects too.
                toReturn.CurrVariant = JsonConvert.DeserializeObject<DisplayVariant>(JsonConvert.SerializeObject(fonts[family]));

                // Styles is reversed in place on the copy. Its new order sets the insertion order
                // of Pairs, which is the order the rows render in, and the order of tokens in
                // FontQuery.
                toReturn.CurrVariant.Styles.Reverse();
                // Hyphens become spaces before capitalization, so "sans-serif" becomes "Sans
                // Serif".
                toReturn.CurrVariant.Category = toReturn.CurrVariant.Category.Replace("-", " ");
                toReturn.CurrVariant.Category = UppercaseFirst(toReturn.CurrVariant.Category);
                //attribution
                try
                {
                    // Any exception from the request or from deserialization falls into the catch
                    // block, which supplies the placeholder attribution.
                    string data = await (navManager.BaseUri + "getAttribution?family=" + family).GetStringAsync();
                    toReturn.CurrAttr = JsonConvert.DeserializeObject<FontAttribution>(data);
                }
                catch
                {
                    toReturn.CurrAttr = new FontAttribution
                    {
                        LicenseName = "N/A",
                        LicenseUrl = "#",
                        Copyright = "No license information found."
                    };
                }

                // The index i counts styles so the loop can tell when it has reached the last
                // style.
                int i = 0;

                foreach (string style in toReturn.CurrVariant.Styles)
                {
                    // Each style gets its own copy of the weight list from ToList, so changing one
                    // style's list leaves the others unchanged.
                    toReturn.Pairs[style] = toReturn.CurrVariant.Weights.ToList<int>();
                    foreach (var wght in toReturn.CurrVariant.Weights)
                    {
                        // Every weight but the last weight of the last style is followed by a
                        // comma. For example normal and italic with 400 and 700 give
                        // "400,700,400i,700i".
                        if (i < toReturn.CurrVariant.Styles.Count - 1 || wght != toReturn.CurrVariant.Weights.Last())
                        {
                            toReturn.FontQuery += $"{wght}{(style == "italic" ? "i" : "")},";
                        }
                        else
                        {
                            toReturn.FontQuery += $"{wght}{(style == "italic" ? "i" : "")}";
                        }
                    }
                    i++;
                }
            }
            // The result is serialized here so the same string can be persisted and restored.
            return JsonConvert.SerializeObject(toReturn);
        }

        /// <summary>
        /// Registered as the persisting callback, this method stores PageInfo under the key
        /// "PageData", the same key that OnInitializedAsync takes from.
        /// </summary>
        private Task PersistFamily()
        {
            ApplicationState.PersistAsJson("PageData", PageInfo);
            return Task.CompletedTask;
        }
        /// <summary>
        /// Dispose removes the persisting registration. The timer may never have been created,
        /// hence the null-conditional call.
        /// </summary>
        public void Dispose()
        {
            _subscription.Dispose();
            timer?.Dispose();
        }
        /// <summary>
        /// The persisting callback is registered before anything else. PageData is then
        /// deserialized from PageInfo on both paths, whether the string was restored or freshly
        /// fetched.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _subscription = ApplicationState.RegisterOnPersisting(PersistFamily);
            if (ApplicationState.TryTakeFromJson<string>("PageData", out var restored))
            {
                PageInfo = restored;
            }
            else
            {
                PageInfo = await FetchData(Family);
            }
            PageData = JsonConvert.DeserializeObject<GroupedVariant>(PageInfo);
            // A null CurrVariant here means FetchData did not find the family.
            if(PageData.CurrVariant == null){ //not found
                NotFound = true;
                CurrentTitle = "404 | Bunny Fonts";
            }else{
                CurrentTitle = PageData.CurrVariant.FamilyName + " | Bunny Fonts";
                CurrentDesc = PageData.CurrVariant.FamilyName + " is available at Bunny Fonts via an open-source license and can be used for any commercial & non-commercial project.";
            }
            // FullyLoaded is set in both the found and not-found cases.
            FullyLoaded = true;
        }
        /// <summary>
        /// On the first render, this method creates the debounce timer. AutoReset is false, so each
        /// restart produces exactly one elapsed event.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                timer = new System.Timers.Timer(300); // in ms
                timer.Elapsed += OnUserFinishSample;
                timer.AutoReset = false;

                Data.RestorePreferences(localStorage);
                // Preferences are restored before the buffer is copied, so the box shows the saved
                // text. InvokeAsync(StateHasChanged) then re-renders with the restored text and
                // selections.
                BufferedSampleText = Data.CurrText;
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// A variant is stored as its weight, plus "i" for the italic style. For example,
        /// ("italic", 700) becomes "700i" and ("normal", 400) becomes "400"; any style other than
        /// "italic" maps to the plain weight.
        /// </summary>
        public bool HasBeenAdded(string style, int weight)
        {
            if (Data.SelectedVariants.ContainsKey(PageData.CurrVariant.FamilyName))
            {
                if (Data.SelectedVariants[PageData.CurrVariant.FamilyName].Contains(weight.ToString() + (style == "italic" ? "i" : "")))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Removes the token for this style and weight, and drops the family's entry once its list
        /// becomes empty. The parent is notified and preferences are saved even when the variant
        /// was not selected.
        /// </summary>
        public async Task RemoveFont(string style, int weight)
        {
            if (HasBeenAdded(style, weight))
            {
                Data.SelectedVariants[PageData.CurrVariant.FamilyName].Remove(weight.ToString() + (style == "italic" ? "i" : ""));
                if (Data.SelectedVariants[PageData.CurrVariant.FamilyName].Count == 0)
                {
                    Data.SelectedVariants.Remove(PageData.CurrVariant.FamilyName);
                }
            }
            await UpdateHandler.InvokeAsync();
            Data.UpdatePreferences(localStorage);
        }
        /// <summary>
        /// Creates the family's list on first use, and adds the token only when it is not already
        /// present, so the list holds no duplicates.
        /// </summary>
        public async Task AddFont(string style, int weight)
        {
            if (!Data.SelectedVariants.ContainsKey(PageData.CurrVariant.FamilyName))
            {
                Data.SelectedVariants.Add(PageData.CurrVariant.FamilyName, new List<string>());
            }

            if (style == "italic")
            {
                if (!Data.SelectedVariants[PageData.CurrVariant.FamilyName].Contains(weight.ToString() + "i"))
                {
                    Data.SelectedVariants[PageData.CurrVariant.FamilyName].Add(weight.ToString() + "i");
                }
            }
            else
            {
                if (!Data.SelectedVariants[PageData.CurrVariant.FamilyName].Contains(weight.ToString()))
                {
                    Data.SelectedVariants[PageData.CurrVariant.FamilyName].Add(weight.ToString());
                }
            }

            //open sidebar if empty family selection
            int totalSelectedAmount = 0;
            // The loop sums the selected tokens across all families. A total of exactly 1 opens
            // the sidebar; for example, adding "400" when nothing else is selected gives 1.
            foreach (KeyValuePair<string, List<string>> pair in Data.SelectedVariants)
            {
                totalSelectedAmount += Data.SelectedVariants[pair.Key].Count;
            }
            if (totalSelectedAmount == 1)
            {
                Data.SidebarOpen = true;
            }

            // The parent is notified before preferences are saved, in the same order as in
            // RemoveFont.
            await UpdateHandler.InvokeAsync();
            Data.UpdatePreferences(localStorage);
        }
        /// <summary>
        /// Stop followed by Start restarts the 300 ms countdown. For example, keys released at 0,
        /// 100 and 250 ms lead to one elapsed event at about 550 ms.
        /// </summary>
        private void HandleKeyUpSample(KeyboardEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }
        /// <summary>
        /// The pattern matches http, https and ftp URLs, and group 1 captures the whole URL. It is
        /// static, so it is built once and shared by all instances.
        /// </summary>
        public static Regex Expr = new("((http|ftp|https):\\/\\/[\\w\\-_]+(\\.[\\w\\-_]+)+([\\w\\-\\.,@?^=%&amp;:/~\\+#]*[\\w\\-\\@?^=%&amp;/~\\+#])?)");
        /// <summary>
        /// The timer raises Elapsed on a thread-pool thread. InvokeAsync moves the work onto the
        /// renderer's context before it touches shared state or calls StateHasChanged, and nothing
        /// is saved or re-rendered if the text is unchanged.
        /// </summary>
        private void OnUserFinishSample(Object source, System.Timers.ElapsedEventArgs e)
        {
            InvokeAsync(async () =>
            {
                if (Data.CurrText != BufferedSampleText)
                {
                    Data.CurrText = BufferedSampleText;
                    Data.UpdatePreferences(localStorage);
                    StateHasChanged();
                }
            });
        }
    }
}

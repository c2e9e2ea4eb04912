using Bunit;
using BrasaFen.Client;
using BrasaFen.Services;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit;

namespace BrasaFen.Tests;

/// <summary>
/// Renders the app as Program joins it: Program's services, bUnit's JS interop standing in for the
/// browser (local storage, PageLoaded, the scroll observer) and Flurl's HttpTest answering the
/// catalogue's `list` and `getAttribution` on the app's origin.
/// </summary>
public abstract class AppTest : BunitContext
{
    private readonly HttpTest Http = new();

    /// <summary>
    /// Six families with their own category, style count and subsets, then twenty one-style
    /// sans-serif fillers, so the list runs past the first page of 18 cards.
    /// </summary>
    protected static readonly Dictionary<string, object> Catalogue = new[]
    {
        Family("Aleo", "serif", new[] { 300, 400, 700 }, new[] { "normal", "italic" }, "latin", "latin-ext"),
        Family("Lato", "sans-serif", new[] { 400, 700 }, new[] { "normal", "italic" }, "latin"),
        Family("Lobster", "display", new[] { 400 }, new[] { "normal" }, "cyrillic", "latin"),
        Family("Caveat", "handwriting", new[] { 400, 700 }, new[] { "normal" }, "latin"),
        Family("Fira Code", "monospace", new[] { 300, 400, 500, 600, 700 }, new[] { "normal" }, "greek", "latin"),
        Family("Noto Serif Tibetan", "serif", new[] { 400 }, new[] { "normal" }, "tibetan"),
    }.Concat(Enumerable.Range(1, 20).Select(i => Family($"Filler {i:00}", "sans-serif", new[] { 400 }, new[] { "normal" }, "latin")))
     .ToDictionary(f => f.Key, f => f.Value);

    static AppTest()
    {
        // Debounce timers and requests finish off the test's thread; give them time on a busy machine.
        DefaultWaitTimeout = TimeSpan.FromSeconds(5);
    }

    /// <summary>
    /// Where the preview and picked stylesheets come from.
    /// </summary>
    protected static readonly string Cdn = EnvVars.GetBaseUrl();

    protected AppTest()
    {
        ListArrives.SetResult();
        Program.AddServices(Services, "http://localhost/");
        AddBunitPersistentComponentState();
        JSInterop.Mode = JSRuntimeMode.Loose;
        Http.ForCallsTo("http://localhost/list").RespondWith(() => new HeldContent(ListArrives.Task, JsonConvert.SerializeObject(Catalogue)));
        Http.ForCallsTo("http://localhost/getAttribution*").WithQueryParam("family", "aleo")
            .RespondWithJson(new { family = "aleo", license_name = "SIL Open Font License, 1.1", license_url = "https://example.com/ofl", copyright = "Copyright 2020 The Aleo Authors (https://example.com/aleo)" });
        Http.ForCallsTo("http://localhost/getAttribution*").RespondWith("", 404);
    }

    /// <summary>
    /// The catalogue's list is on its way until this is set; a test that needs the page while it
    /// loads makes a new one before opening the page.
    /// </summary>
    protected TaskCompletionSource ListArrives = new();

    private sealed class HeldContent(Task arrives, string body) : HttpContent
    {
        protected override async Task SerializeToStreamAsync(Stream stream, System.Net.TransportContext? context)
        {
            await arrives;
            await stream.WriteAsync(System.Text.Encoding.UTF8.GetBytes(body));
        }

        protected override bool TryComputeLength(out long length)
        {
            length = 0;
            return false;
        }
    }

    private static KeyValuePair<string, object> Family(string name, string category, int[] weights, string[] styles, params string[] subsets)
        => new(name.ToLower().Replace(" ", "-"), new
        {
            familyName = name,
            category,
            isVariable = false,
            weights,
            styles,
            defSubset = subsets[0],
            variants = subsets.ToDictionary(s => s, s => weights.Length * styles.Length),
        });

    /// <summary>
    /// Opens the app at a route, as the browser does on a start or a reload.
    /// </summary>
    public IRenderedComponent<App> Open(string route)
    {
        Navigate(route);
        return Render<App>();
    }

    protected void Navigate(string route) => Services.GetRequiredService<NavigationManager>().NavigateTo(route);

    /// <summary>
    /// Opens the Browse page and waits for the catalogue.
    /// </summary>
    public IRenderedComponent<App> Browse()
    {
        var app = Open("/");
        app.WaitForAssertion(() => Assert.Equal($"{Catalogue.Count} families", Families(app)));
        return app;
    }

    /// <summary>
    /// Runs a user's action on the renderer's thread and waits for it, so that no render from a
    /// debounce timer or a finished request slips in between finding an element and acting on it.
    /// </summary>
    protected static void Act(IRenderedComponent<App> app, Action action) => app.InvokeAsync(action).GetAwaiter().GetResult();

    protected static void Click(IRenderedComponent<App> app, string selector, string? text = null)
        => Act(app, () => app.FindAll(selector).First(e => text == null || e.TextContent == text).Click());

    /// <summary>
    /// Types into a field as a user does: the input, then the key coming up.
    /// </summary>
    protected static void Type(IRenderedComponent<App> app, string selector, string text) => Act(app, () =>
    {
        app.Find(selector).Input(text);
        app.Find(selector).KeyUp();
    });

    protected static void Slide(IRenderedComponent<App> app, string selector, string value) => Act(app, () => app.Find(selector).Input(value));

    /// <summary>
    /// What the app last wrote to local storage under "Preferences".
    /// </summary>
    protected string SavedPreferences() => (string)JSInterop.Invocations["localStorage.setItem"].Last().Arguments[1]!;

    protected Data SavedData() => JsonConvert.DeserializeObject<Data>(System.Text.Json.JsonSerializer.Deserialize<string>(SavedPreferences())!)!;

    /// <summary>
    /// A new start of the app in the same browser: the preferences saved before are there to read.
    /// </summary>
    protected static AppTest Reload(string savedPreferences)
    {
        var session = new Session();
        session.JSInterop.Setup<string>("localStorage.getItem", "Preferences").SetResult(savedPreferences);
        return session;
    }

    private sealed class Session : AppTest
    {
    }

    /// <summary>
    /// Opens Aleo's page from Browse, as a user does once the catalogue is in, and waits for its
    /// six previews.
    /// </summary>
    protected IRenderedComponent<App> OpenAleo()
    {
        var app = Browse();
        Navigate("/family/aleo");
        app.WaitForAssertion(() => Assert.Equal(6, app.FindAll("a.add-btn").Count));
        return app;
    }

    protected static string Families(IRenderedComponent<App> app) => app.Find("p.families").TextContent;

    protected override void Dispose(bool disposing)
    {
        Http.Dispose();
        base.Dispose(disposing);
    }
}

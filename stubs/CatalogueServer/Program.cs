// Stand-in for the font catalogue's own server, which can't be had here. It serves the client
// and answers the two requests the client makes of its origin: `list`, the catalogue keyed by
// family id, and `getAttribution?family=<id>`, one family's licence and copyright (404 when the
// attribution file has none). Both are read from the JSON files beside this one.
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
// The client's files are static web assets of the build; serve them in any environment.
builder.WebHost.UseStaticWebAssets();
var app = builder.Build();

string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, name);

app.MapStaticAssets();

app.MapGet("/list", () => Results.Text(File.ReadAllText(DataFile("list.json")), "application/json"));

app.MapGet("/getAttribution", (string family) =>
{
    var items = JsonNode.Parse(File.ReadAllText(DataFile("attribution.json")))!["items"]!.AsArray();
    var item = items.FirstOrDefault(i => (string?)i!["family"] == family);
    return item is null ? Results.NotFound() : Results.Text(item.ToJsonString(), "application/json");
});

app.MapFallbackToFile("index.html");

app.Run();

using BrasaFen.Services;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

internal class Program {
    private static async Task Main(string[] args) {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        // Scoped client whose base address is the host origin, so relative request paths resolve
        // against the app's own site.
        builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
        builder.Services.AddBlazoredLocalStorage();
        // Singleton, so every component shares one preference state and one change event.
        builder.Services.AddSingleton<Data>();
        await builder.Build().RunAsync();
    }
}

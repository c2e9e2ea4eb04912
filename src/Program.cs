/*
 * Starts the WebAssembly client: it mounts App into the element matching "#app", registers
 * services, then builds and runs the host.
 */
using BrasaFen.Services;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace BrasaFen.Client;

internal class Program {
    private static async Task Main(string[] args) {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        builder.RootComponents.Add<App>("#app");
        AddServices(builder.Services, builder.HostEnvironment.BaseAddress);
        await builder.Build().RunAsync();
    }

    internal static void AddServices(IServiceCollection services, string baseAddress) {
        // Relative requests from the injected HttpClient resolve against the base address that
        // Main passes in from the host environment.
        services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(baseAddress) });
        services.AddBlazoredLocalStorage();
        services.AddSingleton<Data>();
    }
}

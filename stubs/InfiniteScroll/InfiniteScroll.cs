// Stand-in for the InfiniteScroll component of the Sve.Blazor.InfiniteScroll package, which NuGet
// does not serve: renders its content and reports each time the observed element comes into view.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Sve.Blazor.InfiniteScroll.Components;

public class InfiniteScroll : ComponentBase, IAsyncDisposable
{
    [Inject] IJSRuntime JS { get; set; } = default!;

    /// <summary>
    /// Id of the element, inside or after the content, whose coming into view asks for more.
    /// </summary>
    [Parameter] public string ObserverTargetId { get; set; } = "";

    [Parameter] public EventCallback<bool> ObservableTargetReached { get; set; }

    [Parameter] public RenderFragment? ChildContent { get; set; }

    private IJSObjectReference? module;
    private IJSObjectReference? observer;
    private DotNetObjectReference<InfiniteScroll>? self;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            self = DotNetObjectReference.Create(this);
            module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Sve.Blazor.InfiniteScroll/infiniteScroll.js");
            observer = await module.InvokeAsync<IJSObjectReference>("observe", self, ObserverTargetId);
        }
    }

    [JSInvokable]
    public Task TargetReached() => ObservableTargetReached.InvokeAsync(true);

    public async ValueTask DisposeAsync()
    {
        try
        {
            if (observer is not null)
            {
                await observer.InvokeVoidAsync("disconnect");
                await observer.DisposeAsync();
            }
            if (module is not null)
            {
                await module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException)
        {
            // The page is gone, and its observer with it.
        }
        self?.Dispose();
    }
}

// Stand-in for the Sve.Blazor.InfiniteScroll package's script: watches one element and tells the
// component each time it comes into view.
export function observe(component, targetId) {
    const observer = new IntersectionObserver(entries => {
        if (entries.some(entry => entry.isIntersecting)) {
            component.invokeMethodAsync("TargetReached");
        }
    });
    const target = document.getElementById(targetId);
    if (target) {
        observer.observe(target);
    }
    return observer;
}

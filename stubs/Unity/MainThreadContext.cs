// Stand-in for the engine's main-thread SynchronizationContext: posts wait for the frame loop.
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine;

internal sealed class MainThreadContext : SynchronizationContext
{
    readonly ConcurrentQueue<(SendOrPostCallback call, object state)> queue = new();

    public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
    public override SynchronizationContext CreateCopy() => this;

    // Runs what was posted before this call; what those post in turn waits for the next frame.
    internal void Drain()
    {
        for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
        {
            Lifecycle.Call(() => item.call(item.state));
        }
    }
}

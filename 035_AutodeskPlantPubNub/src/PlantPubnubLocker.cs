using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Autodesk.Plant.PubNub;

/// <summary>
/// What a wait got: Entered is false when the time ran out, and Return is then the default.
/// </summary>
public class PlantPubnubLockResult<T>
{
    public PlantPubnubLockResult(bool entered, T value)
    {
        Entered = entered;
        Return = value;
    }

    public bool Entered { get; }

    public T Return { get; }
}

/// <summary>
/// Waits for a value by id, handed on by whoever gets it (the realtime client for the jobs it is notified of).
/// A value released before anyone waits is kept for the first wait of its id.
/// </summary>
public static class PlantPubnubLocker<T>
{
    private static readonly ConcurrentDictionary<string, TaskCompletionSource<T>> s_waits = new();

    public static async Task<PlantPubnubLockResult<T>> WaitAsync(string id, int millisecondsTimeout)
    {
        var wait = Get(id);
        var entered = await Task.WhenAny(wait.Task, Task.Delay(millisecondsTimeout)).ConfigureAwait(false) == wait.Task;
        s_waits.TryRemove(id, out _);
        return new PlantPubnubLockResult<T>(entered, entered ? wait.Task.Result : default);
    }

    public static void Release(string id, T value)
    {
        Get(id).TrySetResult(value);
    }

    private static TaskCompletionSource<T> Get(string id) =>
        s_waits.GetOrAdd(id, _ => new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously));
}

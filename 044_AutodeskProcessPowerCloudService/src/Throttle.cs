/*
 * Runs asynchronous actions with at most CloudDocumentService.GetMaxTasks() running at once, and
 * spaces their starts at least 50 ms apart. m_gate serializes updates to m_next, the shared
 * earliest time at which the next action may start.
 */
using Autodesk.Plant.Projects.Client.Dm;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService
{
    public static class Throttle
    {
        private static readonly SemaphoreSlim m_concurrency = new SemaphoreSlim(CloudDocumentService.GetMaxTasks());
        private static readonly TimeSpan m_minInterval = TimeSpan.FromMilliseconds(50);
        private static readonly SemaphoreSlim m_gate = new SemaphoreSlim(1, 1);
        private static DateTime m_next = DateTime.MinValue;
        public static async Task<T> RunAsync<T>(System.Func<Task<T>> action, System.Threading.CancellationToken ct)
        {
            await m_concurrency.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                await m_gate.WaitAsync(ct).ConfigureAwait(false);

                TimeSpan wait;
                try
                {
                    // Each caller reserves a start slot: three callers arriving at the same
                    // instant wait 0, 50 and 100 ms. After an idle period m_next is reset to now,
                    // so no backlog builds up.
                    var now = DateTime.UtcNow;
                    if (m_next < now) m_next = now;
                    wait = m_next - now;
                    m_next += m_minInterval;
                }
                finally { m_gate.Release(); }

                if (wait > TimeSpan.Zero)
                    await Task.Delay(wait, ct).ConfigureAwait(false);

                // The concurrency slot is held through both the delay and the action, and the
                // finally block returns it on exception or cancellation.
                return await action().ConfigureAwait(false);
            }
            finally
            {
                m_concurrency.Release();
            }
        }
    }
}

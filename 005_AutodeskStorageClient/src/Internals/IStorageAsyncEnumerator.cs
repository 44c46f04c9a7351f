/*
 * An async enumerator whose MoveNextAsync can be cancelled; read Current only after MoveNextAsync
 * has returned true.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Storage.Client.Internals
{
    public interface IStorageAsyncEnumerator<out T> : IDisposable
    {
        Task<bool> MoveNextAsync(CancellationToken ct);
        T Current { get; }
    }
}

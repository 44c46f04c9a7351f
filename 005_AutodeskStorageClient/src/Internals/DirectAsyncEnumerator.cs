using Autodesk.Extensions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Storage.Client.Internals
{
    /// <summary>This wraps a normal <see cref="IEnumerable{T}"/> and turns it into an <see cref="IStorageAsyncEnumerator{T}"/>.</summary>
    /// <typeparam name="T">The type of object being enumerated.</typeparam>
    public sealed class DirectAsyncEnumerator<T> : IStorageAsyncEnumerator<T>
    {
        private readonly IEnumerator<T> _enumerator;
        /// <summary>Constructs a new enumerator.</summary>
        /// <param name="input">The enumerable object to direct enumeration through.</param>
        public DirectAsyncEnumerator(IEnumerable<T> input)
        {
            Check.IsNotNull(input, nameof(input));
            // The source is enumerated once, starting here; there is no reset.
            _enumerator = input.GetEnumerator();
        }
        /// <inheritdoc />
        public T Current => _enumerator.Current;
        /// <inheritdoc />
        public Task<bool> MoveNextAsync(CancellationToken ct)
        {
            // Cancellation is checked only before each step; the synchronous MoveNext itself
            // cannot be interrupted.
            ct.ThrowIfCancellationRequested();
            return Task.FromResult(_enumerator.MoveNext());
        }

        /// <summary>Clears out and disposes the underlying enumerator.</summary>
        public void Dispose()
        {
            _enumerator?.Dispose();
        }
    }
}

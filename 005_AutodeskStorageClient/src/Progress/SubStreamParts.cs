/*
 * Hands out the parts of one resumable upload in order, cutting each from its own entry of the
 * stream list at the offset its index gives. With one concurrent part allowed, each part is a view
 * over its stream, cut when asked for; with more, up to BatchSize parts are copied into memory at
 * once and queued. Every stream cut is kept for Dispose, which disposes them all but leaves the
 * source streams alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Extensions.Stream;
using Autodesk.Storage.Client.Internals;

namespace Autodesk.Storage.Client.Progress
{
    /// <summary>
    /// The parts of one resumable upload, cut one by one as the upload reaches them. One after another
    /// (MaxConcurrency 1) each part is a view of its stream; at once, the streams may share one opened file,
    /// so parts are read into memory BatchSize at a time before they go up.
    /// </summary>
    public sealed class SubStreamParts : IStorageAsyncEnumerator<Stream>
    {
        private readonly ISubStreamWrapper _wrapper;
        private readonly IReadOnlyList<Stream> _streams;
        private readonly int _partSize;
        private readonly Queue<Stream> _cut = new Queue<Stream>();
        private readonly List<Stream> _disposables = new List<Stream>();
        /// <summary>
        /// Index of the next part to cut, which equals the number of parts cut so far.
        /// </summary>
        private int _next;

        public SubStreamParts(ISubStreamWrapper wrapper, string objectKey, IReadOnlyList<Stream> streams, int partSize, int? batchSize, int? maxConcurrency)
        {
            Check.IsNotNull(wrapper, nameof(wrapper));
            Check.IsNotNull(streams, nameof(streams));
            Check.IsPositive(partSize, nameof(partSize));
            _wrapper = wrapper;
            _streams = streams;
            _partSize = partSize;
            ObjectKey = objectKey;
            MaxConcurrency = Math.Max(maxConcurrency ?? 1, 1);
            BatchSize = Math.Max(batchSize ?? MaxConcurrency, 1);
            // The first stream's length is taken as the whole object's size; an empty list gives 0
            // and no parts.
            TotalBytes = streams.Count == 0 ? 0 : streams[0].Length;
        }

        public string ObjectKey { get; }
        public long TotalBytes { get; }
        public int BatchSize { get; }
        public int MaxConcurrency { get; }
        public Stream Current { get; private set; }

        public async Task<bool> MoveNextAsync(CancellationToken ct)
        {
            if (_cut.Count == 0)
            {
                // Example: 5 streams, MaxConcurrency 2 and BatchSize 2 cut parts 0 and 1 on the
                // first call, hand out 1 on the second, and cut 2 and 3 on the third; once all are
                // handed out, Current is null and false is returned.
                for (var end = Math.Min(_next + (MaxConcurrency > 1 ? BatchSize : 1), _streams.Count); _next < end; _next++)
                {
                    _cut.Enqueue(await CutAsync(_next, ct).ConfigureAwait(false));
                }
            }

            Current = _cut.Count == 0 ? null : _cut.Dequeue();
            return Current != null;
        }

        private async Task<Stream> CutAsync(int index, CancellationToken ct)
        {
            var offset = (long)index * _partSize;
            // 10 bytes with part size 4 give parts at offsets 0, 4 and 8 of 4, 4 and 2 bytes.
            var view = _wrapper.WrapToSubset(_streams[index], offset, Math.Min(_partSize, TotalBytes - offset), false);
            if (MaxConcurrency > 1)
            {
                using (view)
                {
                    var copy = new ConcurrentMemoryStream();
                    _disposables.Add(copy);
                    await view.CopyCancellableAsync(copy, ct: ct).ConfigureAwait(false);
                    copy.Position = 0;
                    return copy;
                }
            }

            _disposables.Add(view);
            return view;
        }

        public void Dispose()
        {
            _disposables.ForEach(x => x.Dispose());
        }
    }
}

using Autodesk.Extensions;
using System;
using System.IO;

namespace Autodesk.Storage.Client.Progress
{
    /// <summary>This is the implementation for normal use of <see cref="IUploadProgressWrapper"/>, used by multipart uploads.</summary>
    public class UploadProgressWrapper : IUploadProgressWrapper
    {
        /// <summary>This is the receiver used to take progress updates from a multi-part upload, it knows about context in being able to provide progress of not just the current part being uploaded, but also the total progress upload.</summary>
        private class ContextualProgress : IProgress<long>
        {
            private readonly IProgress<UploadProgress> _higherReporter;
            private readonly UploadProgressContext _streamContext;

            /// <summary>Wires up the <paramref name="higherReporter"/> with the context - of which parts of the whole upload this progress is - in a multi-part upload.</summary>
            /// <param name="higherReporter">This is the true progress reporter, that match our actual signature with context.</param>
            /// <param name="streamOrder">Which initial cut of the incoming stream is this part.</param>
            /// <param name="streamLength">The length of the stream that is being uploaded being tracked for this reporter.</param>
            /// <param name="totalLength">The total length of all the streams in this upload - used to calculate upload progress as a percentage sum all parts.</param>
            public ContextualProgress(IProgress<UploadProgress> higherReporter, int streamOrder, long streamLength, long totalLength)
            {
                Check.IsNotNull(higherReporter, nameof(higherReporter));
                _higherReporter = higherReporter;
                // One context object per part, reused for every report, so all reports from a part
                // share the same instance.
                _streamContext = new UploadProgressContext(streamOrder, streamLength, totalLength);
            }
            /// <inheritdoc />
            public void Report(long value)
            {
                // The value is the position within this part, from 0 to streamLength, not within
                // the whole upload.
                _higherReporter.Report(new UploadProgress(value, _streamContext));
            }
        }

        /// <inheritdoc />
        public UploadProgress WrapProgress(Internals.StorageUploadState uploadState)
        {
            Check.IsNotNull(uploadState, nameof(uploadState));
            var size = uploadState.PositionAndSize.Size;
            return new UploadProgress(uploadState.PositionAndSize.Position, new UploadProgressContext(1, size, size));
        }

        /// <inheritdoc />
        public Stream WrapStreamWithReporting(Stream input, IProgress<UploadProgress> reporter, int streamOrder, long totalLength)
        {
            // Without a reporter the input is returned unwrapped, and no progress work is done.
            if (!(reporter is null))
            {
                // input.Length is read here, so the input must support Length whenever a reporter
                // is given.
                var passiveReporter = new ContextualProgress(reporter, streamOrder, input.Length, totalLength);
                // This first report gives the receiver the starting position before any bytes are
                // read, e.g. 0 for a fresh part.
                passiveReporter.Report(input.Position);
                return new ProgressReadingStream(input, passiveReporter);
            }
            return input;
        }
    }
}

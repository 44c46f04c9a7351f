using System;
using System.Buffers;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Extensions.Conversion;
using Autodesk.Extensions.OpenTracing;

namespace Autodesk.Storage.Client.Internals;

/// <summary>
/// Class that reads a stream and provides information about its state
/// </summary>
public class UploadPartHasher : IUploadPartHasher
{
    /// <summary>
    /// 0x14000 is 81,920 bytes. The pool may hand back a larger array, and reads use the whole
    /// rented length.
    /// </summary>
    private const int ChecksumBufferSize = 0x00014000; // 80K

    /// <summary>
    /// Initializes a new instance of the <see cref="UploadPartHasher"/> class.
    /// </summary>
    /// <param name="tracer"> The tracer to use </param>
    public UploadPartHasher(IOpenInternalTracer tracer)
    {
        Check.IsNotNull(tracer, nameof(tracer));
        _tracer = tracer;
    }

    private readonly IOpenInternalTracer _tracer;

    /// <inheritdoc/>
    public async Task<string> GetStreamSha1(Stream input, CancellationToken ct)
    {
        using (var tracingScope = _tracer.CreateActiveInternalSpan(TracingConstants.SpanNameStreamChecksum))
        {
            try
            {
                return await GetStreamSha1Impl(input, ct).ConfigureAwait(false);
            }
            catch (Exception ex) when (tracingScope.IgnoreAndTag(ex))
            {
                throw;
            }
        }
    }

    private async Task<string> GetStreamSha1Impl(Stream input, CancellationToken ct)
    {
        Check.IsNotNull(input, nameof(input));
        // Hashing always starts from the beginning, so the stream must be seekable; setting
        // Position on a non-seekable stream throws.
        input.Position = 0;

        var buffer = ArrayPool<byte>.Shared.Rent(ChecksumBufferSize);
        try
        {
            using (var crypto = SHA1.Create())
            {
                int readLength;
                do
                {
                    // do {... } while doesn't understand the structured await expression, hence 'readLength' earlier.
                    readLength = await input.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false);
                    // On the final pass readLength is 0, which adds nothing to the hash.
                    crypto.TransformBlock(buffer, 0, readLength, null, 0);
                } while (readLength != 0);

                crypto.TransformFinalBlock(buffer, 0, 0);

                // The stream is rewound again so the caller can upload the same bytes that were
                // just hashed.
                input.Position = 0;

                return crypto.Hash.ToHexString();
            }
        }
        finally
        {
            // The array is returned in finally, so a failed or cancelled read does not keep the
            // pooled array.
            ArrayPool<byte>.Shared.Return(buffer);
        }
    }
}

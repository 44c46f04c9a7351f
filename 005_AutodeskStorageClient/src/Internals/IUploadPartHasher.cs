/*
 * Computes a stream's SHA-1 as a string; the work can be cancelled.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Storage.Client.Internals
{
    public interface IUploadPartHasher
    {
        Task<string> GetStreamSha1(Stream input, CancellationToken ct);
    }
}

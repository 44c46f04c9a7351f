using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;

namespace Autodesk.ProcessPower.Iso.Common.gRPC
{
    public static class StreamReaderExtensions
    {
        /// <summary>Moves to the stream's next message; false at its end.</summary>
        public static Task<bool> MoveNextAsync<T>(this IAsyncStreamReader<T> reader) => reader.MoveNext(CancellationToken.None);
    }
}

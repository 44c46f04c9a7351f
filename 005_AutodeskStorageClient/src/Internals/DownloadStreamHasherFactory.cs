/*
 * Hands out a new hasher on each call, so every download gets its own SHA-1 state and destination
 * wrapper.
 */
using Autodesk.Storage.Client.Entities;
using System.IO;

namespace Autodesk.Storage.Client.Internals
{
    /// <summary>This is the primary implementation of <see cref="IDownloadStreamHasherFactory"/>.</summary>
    public class DownloadStreamHasherFactory : IDownloadStreamHasherFactory
    {
        /// <inheritdoc />
        public IDownloadStreamHasher Create(ObjectDetails objectDetails, Stream destinationToWrap)
        {
            // Nothing is cached or shared, so two downloads never feed one hash.
            return new DownloadStreamHasher(objectDetails, destinationToWrap);
        }
    }
}

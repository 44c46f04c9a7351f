using Autodesk.Extensions;
using Autodesk.Extensions.OpenTracing;
using Autodesk.Http;
using Autodesk.Storage.Client.Internals;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.Storage.Client
{
    /// <summary>Creates a storage downloader for use outside of framework code.</summary>
    public class StorageDownloaderFactory : IStorageDownloaderFactory
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IResumableStreamCopier _copier;
        private readonly IDownloadStreamHasherFactory _hasherFactory;
        private readonly IOpenInternalTracer _tracer;

        /// <summary>Constructs a new <see cref="StorageDownloaderFactory"/> to be resolved in a DI framework.</summary>
        /// <param name="loggerFactory">The DI resolved factor to create new loggers of this type.</param>
        /// <param name="copier">This is the resumable stream copier that is responsible for underlying robustness of downloading.</param>
        /// <param name="hasherFactory">This is the SHA-1 checksum validating download stream wrapper factory.</param>
        /// <param name="tracer">The tracer to utilize to create new children spans corresponding to various parts of the process.</param>
        public StorageDownloaderFactory(ILoggerFactory loggerFactory, IResumableStreamCopier copier, IDownloadStreamHasherFactory hasherFactory, IOpenInternalTracer tracer)
        {
            // These are checked here rather than in Create, so a bad registration shows up when
            // the factory itself is constructed.
            Check.IsNotNull(loggerFactory, nameof(loggerFactory));
            Check.IsNotNull(copier, nameof(copier));
            Check.IsNotNull(hasherFactory, nameof(hasherFactory));
            Check.IsNotNull(tracer, nameof(tracer));
            _loggerFactory = loggerFactory;
            _copier = copier;
            _hasherFactory = hasherFactory;
            _tracer = tracer;
        }

        /// <summary>Instantiates a new <see cref="IStorageDownloader"/> to provide.</summary>
        /// <param name="client">The client used to actually talk to the APIs.</param>
        /// <returns>A not null <see cref="IStorageDownloader"/>.</returns>
        public IStorageDownloader Create(IStorageClient client)
        {
            // The copier, hasher factory and tracer are shared by every downloader this factory
            // creates; only the client and the new logger differ per call.
            return new StorageDownloader(_loggerFactory.CreateLogger<StorageDownloader>(), client, _copier, _hasherFactory, _tracer);
        }
    }
}

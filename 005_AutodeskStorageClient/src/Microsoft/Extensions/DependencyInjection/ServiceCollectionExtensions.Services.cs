// Written for the first commit's missing half of ServiceCollectionExtensions: the registrations the storage client's factories and helpers rest on.
using Autodesk.Extensions.Mocking;
using Autodesk.Extensions.OpenTracing;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Internals;
using Autodesk.Storage.Client.Progress;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static partial class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the storage client's factories and helpers as singletons. Each TryAddSingleton
        /// adds nothing when the service type is already registered, so an implementation a caller
        /// registers beforehand, such as a test double, is kept, and calling this twice adds no
        /// duplicates for these types.
        /// </summary>
        public static IServiceCollection AddStorageService(this IServiceCollection services)
        {
            // Unlike the lines below, this is not a TryAdd call in this method; how it behaves on
            // a second call rests on AddRestClient.
            services.AddRestClient();
            services.TryAddSingleton<IStorageClientFactory, StorageClientFactory>();
            services.TryAddSingleton<ISeekableStorageUploaderFactory, SeekableStorageUploaderFactory>();
            services.TryAddSingleton<INonSeekableStorageUploaderFactory, NonSeekableStorageUploaderFactory>();
            services.TryAddSingleton<IStorageDownloaderFactory, StorageDownloaderFactory>();
            services.TryAddSingleton<IUploadProgressWrapper, UploadProgressWrapper>();
            services.TryAddSingleton<ISubStreamWrapper, SubStreamWrapper>();
            services.TryAddSingleton<IFileContentDispositionCreator, FileContentDispositionCreator>();
            // IFile, IMimeTypes and IGuid are registered like the rest, so their defaults give way
            // to any implementation added earlier.
            services.TryAddSingleton<IFile, File>();
            services.TryAddSingleton<IMimeTypes, MimeTypes>();
            services.TryAddSingleton<IGuid, SystemGuid>();
            services.TryAddSingleton<IOpenInternalTracer, OpenInternalTracer>();
            services.TryAddSingleton<INonSeekablePartsEnumeratorFactory, NonSeekablePartsEnumeratorFactory>();
            services.TryAddSingleton<IUploadPartHasher, UploadPartHasher>();
            services.TryAddSingleton<IUploadPartRangeChecker, UploadPartRangeChecker>();
            services.TryAddSingleton<IUploadSessionChecker, UploadSessionChecker>();
            services.TryAddSingleton<IDownloadStreamHasherFactory, DownloadStreamHasherFactory>();
            // Returns the same collection so registrations can be chained.
            return services;
        }
    }
}

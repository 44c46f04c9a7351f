using Microsoft.Extensions.Logging;

using Autodesk.Extensions;
using Autodesk.Extensions.Mocking;
using Autodesk.Extensions.OpenTracing;
using Autodesk.Storage.Client.Progress;
using Autodesk.Storage.Client.Internals;

namespace Autodesk.Storage.Client
{
    /// <summary>Factory for SDK clients</summary>
    public class SeekableStorageUploaderFactory : ISeekableStorageUploaderFactory
    {
        private readonly IFile _file;
        private readonly IGuid _guid;
        private readonly IMimeTypes _mimeTypes;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IUploadProgressWrapper _progressFactory;
        private readonly ISubStreamWrapper _subStreamWrapper;
        private readonly IFileContentDispositionCreator _contentDispositionCreator;
        private readonly IUploadPartHasher _partHasher;
        private readonly IUploadPartRangeChecker _partRangeChecker;
        private readonly IUploadSessionChecker _sessionChecker;
        private readonly IOpenInternalTracer _tracer;

        /// <summary>Construct a new factory for <see cref="SeekableStorageUploader"/></summary>
        /// <param name="loggerFactory">logger factory</param> 
        /// <param name="progressFactory">an upload progress wrapper instance used to update the progress of the uploading stream</param> 
        /// <param name="subStreamWrapper">in a resumable Multipart upload we should be using a substream for reporting, not the entire file.</param>
        /// <param name="contentDispositionCreator">a content-disposition creator for file</param>
        /// <param name="file">wrapper around all file operations</param>
        /// <param name="guid">wrappers around the Guid generation</param>
        /// <param name="mimeTypes">mime types provider</param>
        /// <param name="tracer">open tracing tracer</param>
        /// <param name="partHasher">default implementation</param>
        /// <param name="partRangeChecker">default implementation</param>
        /// <param name="sessionChecker">default implementation</param>
        public SeekableStorageUploaderFactory(
            ILoggerFactory loggerFactory,
            IUploadProgressWrapper progressFactory,
            ISubStreamWrapper subStreamWrapper,
            IFileContentDispositionCreator contentDispositionCreator,
            IFile file,
            IGuid guid,
            IMimeTypes mimeTypes,
            IUploadPartHasher partHasher,
            IUploadPartRangeChecker partRangeChecker,
            IUploadSessionChecker sessionChecker,
            IOpenInternalTracer tracer
            )
        {
            // All collaborators are checked once here, so Create never has to deal with a missing
            // dependency.
            Check.IsNotNull(loggerFactory, nameof(loggerFactory));
            Check.IsNotNull(progressFactory, nameof(progressFactory));
            Check.IsNotNull(subStreamWrapper, nameof(subStreamWrapper));
            Check.IsNotNull(contentDispositionCreator, nameof(contentDispositionCreator));
            Check.IsNotNull(file, nameof(file));
            Check.IsNotNull(guid, nameof(guid));
            Check.IsNotNull(mimeTypes, nameof(mimeTypes));
            Check.IsNotNull(tracer, nameof(tracer));
            Check.IsNotNull(partHasher, nameof(partHasher));
            Check.IsNotNull(partRangeChecker, nameof(partRangeChecker));
            Check.IsNotNull(sessionChecker, nameof(sessionChecker));
            _loggerFactory = loggerFactory;
            _progressFactory = progressFactory;
            _subStreamWrapper = subStreamWrapper;
            _contentDispositionCreator = contentDispositionCreator;
            _file = file;
            _guid = guid;
            _mimeTypes = mimeTypes;
            _tracer = tracer;
            _partHasher = partHasher;
            _partRangeChecker = partRangeChecker;
            _sessionChecker = sessionChecker;
        }

        /// <summary>Create a new <see cref="SeekableStorageUploader"/></summary>
        /// <param name="client">a StorageClient interface</param>
        /// <returns>A new instance </returns>
        public ISeekableStorageUploader Create(IStorageClient client)
            => new SeekableStorageUploader(_loggerFactory.CreateLogger<SeekableStorageUploader>(),
                new StorageUploader(_loggerFactory.CreateLogger<StorageUploader>(), client, _partHasher, _partRangeChecker, _sessionChecker),
                _file,
                _guid,
                _mimeTypes,
                _progressFactory,
                _subStreamWrapper,
                _contentDispositionCreator,
                _tracer,
                partSize: Constants.RecommendedPartSize,
                minimumSingleSize: Constants.RecommendedResumableMinimumPartSize);
    }
}

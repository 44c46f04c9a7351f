using System;
using Autodesk.Extensions;
using Autodesk.Extensions.Mocking;
using Autodesk.Extensions.OpenTracing;
using Autodesk.Storage.Client.Internals;
using Autodesk.Storage.Client.Progress;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.Storage.Client
{
    /// <summary>
    /// Factory for creating <see cref="INonSeekableStorageUploader"/> wrappers.
    /// </summary>
    public class NonSeekableStorageUploaderFactory : INonSeekableStorageUploaderFactory
    {
        private readonly IGuid _guid;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IUploadProgressWrapper _progressWrapper;
        private readonly INonSeekablePartsEnumeratorFactory _enumeratorFactory;
        private readonly IOpenInternalTracer _tracer;
        readonly IUploadPartHasher _partHasher;
        readonly IUploadPartRangeChecker _partRangeChecker;
        readonly IUploadSessionChecker _sessionChecker;

        /// <summary>
        /// Create a factory wrapping the given uploader and progress wrapper.
        /// </summary>
        /// <param name="loggerFactory">Logger factory used to get a logger.</param>
        /// <param name="progressWrapper">UploadProgressWrapper object used to wrap progress events.</param>
        /// <param name="guid">Class used to generate GUIDs.</param>
        /// <param name="enumeratorFactory">Factory for creating non seekable parts enumerators.</param>
        /// <param name="partHasher">Used to compute MD5 hashes for upload chunks.</param>
        /// <param name="partRangeChecker">Used to break up a file into PartRanges.</param>
        /// <param name="sessionChecker">Gets an upload session from the OSS service.</param>
        /// <exception cref="ArgumentNullException">
        /// If either the <paramref name="progressWrapper"/> or <paramref name="loggerFactory"/> is
        /// <c>null</c>.
        /// </exception>
        public NonSeekableStorageUploaderFactory(
            ILoggerFactory loggerFactory,
            IUploadProgressWrapper progressWrapper,
            IGuid guid,
            INonSeekablePartsEnumeratorFactory enumeratorFactory,
            IUploadPartHasher partHasher,
            IUploadPartRangeChecker partRangeChecker,
            IUploadSessionChecker sessionChecker, IOpenInternalTracer tracer)
        {
            Check.IsNotNull(loggerFactory, nameof(loggerFactory));
            Check.IsNotNull(progressWrapper, nameof(progressWrapper));
            Check.IsNotNull(guid, nameof(guid));
            Check.IsNotNull(enumeratorFactory, nameof(enumeratorFactory));
            Check.IsNotNull(partHasher, nameof(partHasher));
            Check.IsNotNull(partRangeChecker, nameof(partRangeChecker));
            Check.IsNotNull(sessionChecker, nameof(sessionChecker));
            Check.IsNotNull(tracer, nameof(tracer));
            _loggerFactory = loggerFactory;
            _progressWrapper = progressWrapper;
            _guid = guid;
            _enumeratorFactory = enumeratorFactory;
            _tracer = tracer;
            _partHasher = partHasher;
            _partRangeChecker = partRangeChecker;
            _sessionChecker = sessionChecker;
        }

        /// <summary>
        /// Create a <see cref="INonSeekableStorageUploader"/> wrapping the given <see cref="IStorageClient"/>
        /// and this factory's <see cref="IUploadProgressWrapper"/> implementation.
        /// </summary>
        /// <param name="client"><see cref="IStorageClient"/> object used to perform the upload.</param>
        /// <exception cref="ArgumentNullException"><paramref name="client"/>
        /// is <c>null</c>.</exception>
        public INonSeekableStorageUploader Create(IStorageClient client)
        {
            // A fresh StorageUploader is built per client, sharing this factory's hasher, range
            // checker and session checker.
            return new NonSeekableStorageUploader(_loggerFactory.CreateLogger<NonSeekableStorageUploader>(),
                new StorageUploader(_loggerFactory.CreateLogger<StorageUploader>(), client, _partHasher,
                    _partRangeChecker, _sessionChecker), _progressWrapper,
                _enumeratorFactory, _guid, _tracer, Constants.RecommendedPartSize,
                Constants.RecommendedResumableMinimumPartSize);
        }
    }
}

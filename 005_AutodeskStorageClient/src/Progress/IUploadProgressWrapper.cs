using System;
using System.IO;

namespace Autodesk.Storage.Client.Progress
{
    public interface IUploadProgressWrapper
    {
        /// <summary>
        /// streamOrder tells parts apart so their progress can add up against totalLength.
        /// </summary>
        Stream WrapStreamWithReporting(Stream input, IProgress<UploadProgress> reporter, int streamOrder, long totalLength);

        /// <summary>
        /// The progress of an upload whose stream length is not known: its PositionAndSize against the whole size.
        /// </summary>
        UploadProgress WrapProgress(Internals.StorageUploadState uploadState);
    }
}

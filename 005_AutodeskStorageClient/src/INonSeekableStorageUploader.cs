/*
 * Uploads an object from a stream that cannot seek and returns the stored object's details;
 * progress and cancellation are optional.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Storage.Client.Entities;

namespace Autodesk.Storage.Client
{
    public interface INonSeekableStorageUploader
    {
        Task<BaseObjectDetails> UploadAsync(UploadNonSeekableRequest uploadInfo, IProgress<UploadProgress> progress = null, CancellationToken ct = default);
    }
}

/*
 * Uploads a file on disk as UploadFileRequest describes it and returns a SeekableUploadResponse;
 * progress and cancellation are optional.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Storage.Client.Entities;

namespace Autodesk.Storage.Client
{
    public interface ISeekableStorageUploader
    {
        Task<SeekableUploadResponse> UploadDiskFileAsync(UploadFileRequest uploadInfo, IProgress<UploadProgress> progress = null, CancellationToken ct = default);
    }
}

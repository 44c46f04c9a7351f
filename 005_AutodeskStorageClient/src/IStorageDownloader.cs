/*
 * Downloads an object into the given destination stream and returns the download's details;
 * progress and cancellation are optional.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Storage.Client.Entities;

namespace Autodesk.Storage.Client
{
    public interface IStorageDownloader
    {
        Task<DownloadObjectDetails> DownloadToAsync(DownloadRequest request, Stream destination, IProgress<DownloadProgress> progress = null, CancellationToken ct = default);
    }
}

/*
 * Creates a downloader tied to the given storage client.
 */
namespace Autodesk.Storage.Client
{
    public interface IStorageDownloaderFactory
    {
        IStorageDownloader Create(IStorageClient client);
    }
}

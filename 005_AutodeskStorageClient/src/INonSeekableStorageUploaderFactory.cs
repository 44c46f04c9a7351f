/*
 * Creates a non-seekable uploader tied to the given storage client.
 */
namespace Autodesk.Storage.Client
{
    public interface INonSeekableStorageUploaderFactory
    {
        INonSeekableStorageUploader Create(IStorageClient client);
    }
}

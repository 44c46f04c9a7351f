/*
 * Creates a seekable uploader tied to the given storage client.
 */
namespace Autodesk.Storage.Client
{
    public interface ISeekableStorageUploaderFactory
    {
        ISeekableStorageUploader Create(IStorageClient client);
    }
}

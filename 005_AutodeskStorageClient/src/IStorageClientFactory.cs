// Written for the first commit's missing interface: what StorageClientFactory is registered and resolved as.
using Autodesk.Http.DevPortal;

namespace Autodesk.Storage.Client
{
    public interface IStorageClientFactory : IOAuth2ClientFactory<IStorageClient>
    {
    }
}

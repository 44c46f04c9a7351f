// Written for the first commit's missing interface: what PlantProjectsClientFactory is registered and resolved as.
using Autodesk.Http.DevPortal;

namespace Autodesk.Plant.Projects.Client
{
    public interface IPlantProjectsClientFactory : IOAuth2ClientFactory<IPlantProjectsClient>
    {
    }
}

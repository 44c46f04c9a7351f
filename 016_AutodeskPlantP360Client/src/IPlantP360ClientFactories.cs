// Written for the first commit's missing interfaces: what the two client factories are registered and resolved as.
using Autodesk.Http.DevPortal;

namespace Autodesk.Plant.P360.Client
{
    public interface IPlantP360ProjectClientFactory : IOAuth2ClientFactory<IPlantP360ProjectClient>
    {
    }

    public interface IPlantP360ODataClientFactory : IOAuth2ClientFactory<IPlantP360ODataClient>
    {
    }
}

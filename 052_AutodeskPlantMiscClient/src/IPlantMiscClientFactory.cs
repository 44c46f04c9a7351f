using Autodesk.Http.DevPortal;

namespace Autodesk.Plant.MiscClient
{
    /// <summary>
    /// Makes <see cref="IPlantMiscClient"/> instances from client defaults (see PlantMiscClientFactory).
    /// </summary>
    public interface IPlantMiscClientFactory : IOAuth2ClientFactory<IPlantMiscClient>
    {
    }
}

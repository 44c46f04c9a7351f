// Written for the first commit's missing interface: the facade PlantP360Client is registered and resolved as.
namespace Autodesk.Plant.P360.Client
{
    /// <summary>
    /// The project service and the OData service behind one client.
    /// </summary>
    public interface IPlantP360Client : IPlantP360ProjectClient, IPlantP360ODataClient
    {
    }
}

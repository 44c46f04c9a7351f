using Autodesk.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.Plant.Isometric.Client
{
    /// <summary>
    /// Builds the isometric client from its configuration (see AddPlantIsometricClient).
    /// </summary>
    public interface IPlantIsometricClientFactory
    {
        IPlantIsometricClient Create(IsometricConfiguration isoConfig, RestClientOptions ossRestClientOptions, IServiceCollection serviceCollection, RestClientOptions notificationClientOptions, ILogger logger);
    }
}

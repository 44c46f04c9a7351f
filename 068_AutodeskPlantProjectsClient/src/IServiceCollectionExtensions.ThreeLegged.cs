// Written for the first commit's missing registration that 044 calls (AddPlantProjectsClientThreeLegged): it hands the
// private AddPlantProjectsClientDefault/GetDefaultOptions the three-legged options, as 016's three-legged registration
// does, and registers the storage and document management clients that PlantProjectsClientFactory resolves.
using Autodesk.Forge.Dm.Client;
using Autodesk.Http.OAuth.Implementation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Autodesk.Plant.Projects.Client
{
    public static partial class IServiceCollectionExtensions
    {
        /// <summary>
        /// Registers a three-legged <see cref="IPlantProjectsClient"/>: requests are signed with the desktop token of
        /// <see cref="PlantProjectsThreeLeggedOptions"/>; storage and document management use their own three-legged options.
        /// </summary>
        public static IServiceCollection AddPlantProjectsClientThreeLegged(this IServiceCollection services)
            => services
                .AddStorageClientThreeLegged()
                .AddForgeDmClientThreeLegged()
                .AddPlantProjectsClientDefault(sp =>
                {
                    var options = sp.GetRequiredService<IOptions<PlantProjectsThreeLeggedOptions>>().Value;
                    options.RestClientOptions.Authorization.CustomSigner =
                        new DesktopRequestSigner(options.DesktopTokenProvider, options.DesktopTokenInvalidate);
                    PlantProjectsClient.ConfigureFolderCache(options.FolderCacheTtl, options.EnableFolderCache);
                    return GetDefaultOptions(options.RestClientOptions, null, options.Retries, options.CircuitBreaker, options.RetryAfter);
                });
    }
}

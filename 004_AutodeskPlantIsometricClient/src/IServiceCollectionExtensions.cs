/*
 * Registers the services behind the Plant isometric client and builds one shared client instance
 * while the collection is still being configured. It first fills the isometric REST options' user
 * agent from the running process name and from this library's assembly name and version, falling
 * back to placeholder values when either lookup throws. It then adds the storage and client
 * factories, resolves the client factory from a temporary provider, creates the client from the
 * supplied configuration, and registers that instance as a singleton.
 */
using Autodesk.Http;
using Autodesk.Http.Fluent;
using Autodesk.Storage.Client;
using Microsoft.Extensions.Logging;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Net.Http;

namespace Autodesk.Plant.Isometric.Client
{
    public static class IServiceCollectionExtensions
    {
        public static void AddPlantIsometricClient(this IServiceCollection serviceCollection, IsometricConfiguration isoConfig, RestClientOptions ossRestClientOptions, RestClientOptions notificationClientOptions, ILogger logger = null)
        {
            serviceCollection.AddFluentRestClient();
            // IsometricRestOptions has no default in IsometricConfiguration, so it must be set
            // before this call or the next line fails.
            var restClientOptions = isoConfig.IsometricRestOptions;
            // Client name
            restClientOptions.UserAgent = new UserAgentInfo();
            try
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    string fileName = process.MainModule.ModuleName;
                    // A process module named "my-app.exe" gives App "my.app.exe".
                    restClientOptions.UserAgent.App = fileName.Replace("-", ".");
                }
            }
            catch { restClientOptions.UserAgent.App = "N/A"; }

            // Client version
            try
            {
                Regex regex = new Regex(@"[A-Za-z\.]+\, ([A-Za-z\.]+)\, Version=([0-9\.]+)\, Culture=\w+\, PublicKeyToken=\w+");
                var matchs = regex.Match(typeof(IPlantIsometricClient).AssemblyQualifiedName).Groups;
                if (matchs.Count == 3)
                {
                    // With the example above, App becomes
                    // "my.app.exe-Autodesk.Plant.Isometric.Client".
                    restClientOptions.UserAgent.App = string.Format("{0}-{1}", restClientOptions.UserAgent.App, matchs[1]);
                    restClientOptions.UserAgent.Version = matchs[2].ToString();
                }
            }
            catch { restClientOptions.UserAgent.App = restClientOptions.UserAgent.App + "-N/A"; restClientOptions.UserAgent.Version = "0.0.0.0"; }

            // TryAdd keeps any implementation the caller registered earlier.
            serviceCollection.TryAddTransient<IStorageClientFactory, StorageClientFactory>();
            serviceCollection.TryAddTransient<IPlantIsometricClientFactory, PlantIsometricClientFactory>();

            // Both factories must be registered before the temporary provider is built, because it
            // only sees registrations made so far.
            var plantIsometricClientFactory = serviceCollection.BuildServiceProvider().GetService<IPlantIsometricClientFactory>();
            var plantIsometricClient = plantIsometricClientFactory.Create(isoConfig, ossRestClientOptions, serviceCollection, notificationClientOptions, logger);
            serviceCollection.AddSingleton(plantIsometricClient);
        }
    }
}

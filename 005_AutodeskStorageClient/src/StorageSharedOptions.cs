using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Retry;
using System;

namespace Autodesk.Storage.Client
{
    /// <summary>The StorageSharedOptions provides a base set of configurations to aid in the configuration, this is extended by <see cref="StorageTwoLeggedOptions"/> and the like.</summary>
    public class StorageSharedOptions
    {
        /// <summary>Constructs a new instance of <see cref="StorageSharedOptions"/></summary>
        protected StorageSharedOptions()
        {
            // Each options instance gets its own config object, so changing it on one instance
            // never affects another. The breaker name is the same for every instance.
            CircuitBreaker = new CircuitBreakerConfig
            {
                DurationOfBreak = TimeSpan.FromSeconds(15),
                FailureThreshold = 0.6,
                MinimumThroughput = 16,
                Name = "IStorageClient-CircuitBreaker",
                SamplingWindow = TimeSpan.FromSeconds(13)
            };
        }

        /// <summary>This is the client options to use to configure things client socket options should be configured.</summary>
        public RestClientOptions RestClientOptions { get; set; } = new RestClientOptions();

        /// <summary>The number of retries in case of transient failure, set to none to disable retries entirely.</summary>
        public int Retries { get; set; } = 3;

        /// <summary>Set this to true to heed the service's instructions found in the RetryAfter header, by default this is always honored.</summary>
        public bool RetryAfter { get; set; } = true;
        /// <summary>This breaker is independent of the default <see cref="CircuitBreakerPolicies.PerHostAndPerPort"/>, and is shared with all instances of <see cref="IStorageClient"/> built with the same options.</summary>
        public CircuitBreakerConfig CircuitBreaker { get; set; }

        /// <summary>Gets a <see cref="ClientDefaultsOptions"/> based on the current <see cref="StorageSharedOptions"/>.</summary>
        /// <param name="oauthOptions">The OAuth options to pass along, note this is not of this class.</param>
        /// <returns>A not null <see cref="ClientDefaultsOptions"/> reading to pass to the make client factory pattern Add handler methods.</returns>
        protected ClientDefaultsOptions GetDefaultOptions(PipelineOptions oauthOptions)
        {
            // A detection strategy is supplied only when retries are on. With Retries at zero or
            // below it is null, which also leaves out the checksum-mismatch retry.
            var stuffDefaults = ClientDefaultsOptions.GetDefaultOptions(
                nameof(IStorageClient),
                CircuitBreaker,
                (Retries > 0) ? new StorageRetryDetectionStrategy() : null,
                RetryAfter
                );
            // This uses the same guard as the strategy above, so Retry is only touched when
            // retries are on; otherwise its default count stays as it is.
            if (Retries > 0)
            {
                stuffDefaults.Retry.Retries = Retries;
            }
            // These two are set last and replace whatever the library defaults put there.
            // oauthOptions may be null, which is what the three-legged path passes.
            stuffDefaults.RestClientOptions = RestClientOptions;
            stuffDefaults.OAuth2Options = oauthOptions;
            return stuffDefaults;
        }
    }
}

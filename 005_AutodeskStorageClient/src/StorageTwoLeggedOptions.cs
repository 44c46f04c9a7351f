using Autodesk.Http;
using Autodesk.Http.DevPortal;

namespace Autodesk.Storage.Client
{
    /// <summary>Offers options related to configuring a <see cref="IStorageClient"/> performing two-legged OAuth2 authentication and authorization.</summary>
    public class StorageTwoLeggedOptions : StorageSharedOptions
    {
        /// <summary>Gets a <see cref="ClientDefaultsOptions"/> based on the current <see cref="StorageTwoLeggedOptions"/>.</summary>
        /// <returns>A not null <see cref="ClientDefaultsOptions"/> meant to be used by the DI client add options method.</returns>
        public new ClientDefaultsOptions GetDefaultOptions()
        {
            // Hands over the OAuth2Options instance as it is. If it has been set to null, the
            // defaults carry null OAuth2 options.
            return GetDefaultOptions(OAuth2Options);
        }

        /// <summary>This holds the OAuth2 pipeline options, most of which are for 2-legged OAuth... essentially clientid, secret, scopes needing resource owner approval.</summary>
        public PipelineOptions OAuth2Options { get; set; } = new PipelineOptions();
    }
}

using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.OAuth.Implementation;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Storage.Client
{

    /// <summary>Offers options related to configuring a <see cref="IStorageClient"/> performing three-legged OAuth2 authentication and authorization.</summary>
    public class StorageThreeLeggedOptions : StorageSharedOptions
    {
        /// <summary>This holds the desktop token provider - it must be set as no token provider is supplied by a matching Authorization header function.</summary>
        public Func<CancellationToken, Task<string>> DesktopTokenProvider { get; set; }

        /// <summary>This holds the token invalidate method that is called by the token provider in the case of a 401 coming back.</summary>
        public Action DesktopTokenInvalidate { get; set; }

        /// <summary>Gets a <see cref="ClientDefaultsOptions"/> based on the current <see cref="StorageThreeLeggedOptions"/>.</summary>
        /// <returns>A not null <see cref="ClientDefaultsOptions"/> meant to be used by the DI client add options method.</returns>
        public new ClientDefaultsOptions GetDefaultOptions()
        {
            // Authorization must already exist, because the signer is attached to it and not
            // created with it.
            Check.IsNotNull(RestClientOptions, nameof(RestClientOptions));
            Check.IsNotNull(RestClientOptions.Authorization, nameof(RestClientOptions.Authorization));
            // Each call replaces any signer already set, so calling this twice just swaps in a new
            // signer built from the current delegates.
            RestClientOptions.Authorization.CustomSigner = new DesktopRequestSigner(DesktopTokenProvider, DesktopTokenInvalidate);
            // No OAuth2 pipeline options are passed, because the custom signer supplies the token
            // instead.
            return GetDefaultOptions(null);
        }
    }
}

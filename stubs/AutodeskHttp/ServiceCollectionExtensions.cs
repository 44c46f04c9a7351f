// Stands in for the maker's HTTP client framework: its registrations in a service collection.
using System;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class RestClientServiceCollectionExtensions
    {
        public static IServiceCollection AddRestClient(this IServiceCollection services)
        {
            if (services == null) throw new ArgumentNullException(nameof(services));
            services.AddLogging();
            services.AddOptions();
            services.TryAddSingleton<IFluentRestClientFactory, FluentRestClientFactory>();
            services.TryAddSingleton<IResumableStreamCopier, ResumableStreamCopier>();
            return services;
        }

        // One TClient for the container, made by TFactory from the defaults the gettor reads when it is first resolved.
        public static IServiceCollection AddOAuth2ClientWithDefaults<TClient, TFactory>(this IServiceCollection services, Func<IServiceProvider, ClientDefaultsOptions> gettor)
            where TClient : class
            where TFactory : IOAuth2ClientFactory<TClient>
        {
            if (services == null) throw new ArgumentNullException(nameof(services));
            if (gettor == null) throw new ArgumentNullException(nameof(gettor));
            services.AddRestClient();
            services.TryAddSingleton<TClient>(sp => sp.GetRequiredService<TFactory>().Create(gettor(sp)));
            return services;
        }
    }
}

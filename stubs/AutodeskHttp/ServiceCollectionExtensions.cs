// Stands in for the maker's HTTP client framework: its registrations in a service collection.
using System;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AutodeskHttpServiceCollectionExtensions
    {
        public static IServiceCollection AddRestClient(this IServiceCollection services)
        {
            if (services == null) throw new ArgumentNullException(nameof(services));
            services.AddLogging();
            services.AddOptions();
            services.TryAddSingleton<IFluentRestClientFactory, FluentRestClientFactory>();
            services.TryAddSingleton<IResumableStreamCopier, ResumableStreamCopier>();
            services.TryAddSingleton<Autodesk.Extensions.Json.Serialization.IJsonSerializationSettingsProvider, Autodesk.Extensions.Json.Serialization.JsonSerializationSettingsProvider>();
            services.TryAddSingleton<Autodesk.Http.CircuitBreaker.ICircuitBreakerPolicyFactory, Autodesk.Http.CircuitBreaker.CircuitBreakerPolicyFactory>();
            return services;
        }

        // The fluent client factory alone (with what it needs), for clients a caller builds itself.
        public static IServiceCollection AddFluentRestClient(this IServiceCollection services) => services.AddRestClient();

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

using System.Collections.Generic;
using Autodesk.UnifiedLogging;
using Microsoft.Extensions.DependencyInjection.Extensions;

// ReSharper disable once CheckNamespace
namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Extensions for <see cref="IServiceCollection"/> to manage UL dependency registration
    /// </summary>
    public static class UnifiedLoggingServiceCollectionExtensions
    {
        /// <summary>
        /// Registers UL services.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/>.</param>
        public static void AddUnifiedLogging(this IServiceCollection services)
        {
            // TryAdd keeps any ISpanContext registered earlier, so calling this after a custom
            // registration leaves that one in place. A single instance is shared by the whole
            // container; per-flow state lives in the AsyncLocal stack, not in the instance.
            services.TryAddSingleton<ISpanContext, SpanContext>();
        }

        /// <summary>
        /// Registers UL services with global log data.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/>.</param>
        /// <param name="globalSpanLogData">The global UL log data to be added.</param>
        public static void AddUnifiedLoggingWithGlobalSpanLogData(this IServiceCollection services, IDictionary<string, object> globalSpanLogData)
        {
            // The factory runs on first resolve and needs an ILoggerFactory in the container;
            // SpanContext throws if it is missing. Like the overload above, this is a no-op when
            // an ISpanContext is already registered.
            services.TryAddSingleton<ISpanContext>(s => new SpanContext(s.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(), globalSpanLogData));
        }
    }
}

using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Http.Logging;
using Microsoft.Extensions.Logging;

namespace Microsoft.Extensions.DependencyInjection;

[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Swaps the registered handler builder filter so every named client built after this drops the
    /// default request logging handlers.
    /// </summary>
    public static IServiceCollection UseMinimalHttpLogger(this IServiceCollection services)
    {
        services.Replace(ServiceDescriptor.Singleton<IHttpMessageHandlerBuilderFilter, ReplaceLoggingHttpMessageHandlerBuilderFilter>());

        return services;
    }
}

internal class ReplaceLoggingHttpMessageHandlerBuilderFilter : IHttpMessageHandlerBuilderFilter
{
    private readonly ILoggerFactory _loggerFactory;

    public ReplaceLoggingHttpMessageHandlerBuilderFilter(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
    }

    /// <summary>
    /// Wraps the next filter in the chain rather than replacing it, so the other configuration
    /// still runs before the logging handlers are stripped.
    /// </summary>
    public Action<HttpMessageHandlerBuilder> Configure(Action<HttpMessageHandlerBuilder> next)
    {
        return builder =>
        {
            // Run other configuration first, we want to decorate.
            next(builder);

            // Extensions can add scoped log handlers as "AdditionalHandlers" at any time but never remove. 
            // So, we run AFTER all other configuration via this filter and remove the scoped logger.

            var loggerName = !string.IsNullOrEmpty(builder.Name) ? builder.Name : "Default";
            // The logger created here is not kept or used; only the removal below affects the
            // pipeline.
            _loggerFactory.CreateLogger($"System.Net.Http.HttpClient.{loggerName}.ClientHandler");
            

            // "ToList()" to avoid the error -- Collection was modified;
            // enumeration operation may not execute.
            var scopeHandlers = builder.AdditionalHandlers
                .Where(h => h is LoggingHttpMessageHandler or LoggingScopeHttpMessageHandler)
                .ToList();

            // Removes from a copied list, because removing while enumerating AdditionalHandlers
            // directly would throw.
            foreach (var h in scopeHandlers)
            {
                builder.AdditionalHandlers.Remove(h);
            }
        };
    }
}

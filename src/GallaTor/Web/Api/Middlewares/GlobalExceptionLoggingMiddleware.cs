using GallaTor.Mapping;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace GallaTor.Web.Api.Middlewares;

/// <summary>
/// Middleware de traifement des exceptions
/// </summary>
/// <param name="logger">Service de logging</param>
public class GlobalExceptionLoggingMiddleware(ILogger<GlobalExceptionHandlingMiddleware> logger) : IExceptionHandler
{
    /// <summary>
    /// The logger category is the handling middleware's type, so these entries are grouped under
    /// that name rather than this class.
    /// </summary>
    private readonly ILogger<GlobalExceptionHandlingMiddleware> _logger = logger;

    /// <summary>
    /// Attrapper les exceptions inattendues et les log avant de renvoyer explicitement la main au Handler d'exceptions suivant
    /// </summary>
    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        // The same trace id rule as the response handler, so the logged id matches the one
        // returned to the caller.
        var traceId = Activity.Current?.Id ?? httpContext.TraceIdentifier;
        if (exception is MissingMappingException)
        {
            _logger.LogError(exception, "TraceID : {traceId} => MappingError : {mappingError}\n=== EXCEPTION DETAILS ===", traceId, exception.Message);
        }
        else
        {
            _logger.LogError(exception, "TraceID : {traceId} => Message : {message}\n=== EXCEPTION DETAILS ===", traceId, exception.Message);
        }

        // Returning false always passes the exception on to the next handler, so this must be
        // registered before the handler that writes the response.
        return await ValueTask.FromResult(false);
    }
}

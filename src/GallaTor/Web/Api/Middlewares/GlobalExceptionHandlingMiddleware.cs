/*
 * Turns any exception that reaches it into an HTTP 500 response whose body is a ProblemDetails
 * written as application/problem+json, carrying a trace id. The exception itself is not read, so
 * its message never reaches the body.
 */
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GallaTor.Web.Api.Middlewares;

/// <summary>
/// Middleware de traitement des exceptions
/// </summary>
public class GlobalExceptionHandlingMiddleware : IExceptionHandler
{
    /// <summary>
    /// Attrape les exceptions inattendues et les retourne en format standardisé aux appelant d'API selon le format ProblemDetails
    /// </summary>
    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        // Uses the current Activity id when an activity is running, and falls back to the
        // request's TraceIdentifier otherwise.
        var traceId = Activity.Current?.Id ?? httpContext.TraceIdentifier;

        // The extension key here is spelled "TraceId", while validation problems use "traceid".
        ProblemDetails problem = new()
        {
            Status = StatusCodes.Status500InternalServerError,
            Title = "Erreur interne serveur",
            Type = "https://datatracker.ietf.org/doc/html/rfc7231#section-6.6.1",
            Instance = $"{httpContext.Request.Method} {httpContext.Request.Path}",
            Detail = "Une erreur inattendue s'est produite dans le traitement de requête par le serveur.",
            Extensions = new Dictionary<string, dynamic?>()
            {
                { "TraceId", traceId }
            }!
        };

        HttpResponse response = httpContext.Response;
        // Status is assigned just above, so Value is never null here.
        response.StatusCode = problem.Status.Value;
        await response.WriteAsJsonAsync(problem, new JsonSerializerOptions(), "application/problem+json", cancellationToken);
        // Returning true ends the exception handler chain, so handlers registered after this one
        // never see the exception.
        return await ValueTask.FromResult(true);
    }
}

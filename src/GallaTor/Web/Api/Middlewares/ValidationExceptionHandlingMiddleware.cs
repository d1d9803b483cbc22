using GallaTor.Web.Api.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using System.Diagnostics;
using System.Text.Json;

namespace GallaTor.Web.Api.Middlewares;
/// <summary>
/// Middleware de traitement des exceptions de types <see cref="ValidationException"/>
/// </summary>
public class ValidationExceptionHandlingMiddleware : IExceptionHandler
{
    /// <summary>
    /// Attrape les exceptions de validation et les retourne en format standardisé aux appelant d'API selon le format ProblemDetails
    /// </summary>
    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        // Any other exception is passed on unchanged to the next handler.
        if (exception is not ValidationException validationException)
        {
            return await ValueTask.FromResult(false);
        }

        var traceId = Activity.Current?.Id ?? httpContext.TraceIdentifier;

        var problem = validationException.Errors.ToProblem(httpContext, traceId);

        HttpResponse response = httpContext.Response;
        // The status comes from the built problem, always 400 here.
        response.StatusCode = problem.Status.Value;
        await response.WriteAsJsonAsync(problem, new JsonSerializerOptions(), "application/problem+json", cancellationToken);
        return await ValueTask.FromResult(true);
    }
}

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json;

namespace GallaTor.Web.Api.Middlewares;

/// <summary>
/// Middleware pour renvoyer les réponses qui contiennent un code d'erreur et qui sont non traitées au sein de l'API en
/// format de réponse standardisée de type <code>application/problem+json</code>
/// </summary>
public class FailedRequestAsProblemMiddleware : IMiddleware
{
    /// <summary>
    /// Méthode asynchrone de l'execution du middleware
    /// </summary>
    /// <param name="context"></param>
    /// <param name="next"></param>
    /// <returns></returns>
    public async Task InvokeAsync(HttpContext context, RequestDelegate next)
    {
        // The rest of the pipeline runs first; this middleware only acts on the finished status
        // code.
        await next(context);

        var response = context.Response;

        // Success codes are left alone, and a response already started cannot be rewritten, so
        // only unwritten failures (status 400 and above) get a problem body.
        if (response.StatusCode < StatusCodes.Status400BadRequest || response.HasStarted)
        {
            return;
        }

        ProblemDetailsFactory factory = context.RequestServices.GetRequiredService<ProblemDetailsFactory>();
        var problemDetails = factory.CreateProblemDetails(context, response.StatusCode);
        // Instance holds method and path, e.g. "GET /api/orders".
        problemDetails.Instance = $"{context.Request.Method} {context.Request.Path}";
        problemDetails.Detail = "L'appel de l'API est en échec et il a produit une réponse non traitée au sein de l'API.";

        await response.WriteAsJsonAsync(problemDetails, new JsonSerializerOptions(), "application/problem+json");
    }
}

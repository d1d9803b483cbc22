/*
 * Builds the problem-details response for a failed result. Every failure branch in
 * AppFileResultExtensions and AppResultExtensions ends here.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using GallaTor.Domain.Primitives;
using System.Diagnostics;

namespace GallaTor.Web.Api;

internal static class AppResultHelper
{
    /// <summary>
    /// Construit un <see cref="ProblemHttpResult"/> à partir d'un <see cref="IAppResult"/> en échec.
    /// </summary>
    /// <param name="httpContext"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public static IResult Problem(HttpContext httpContext, IAppResult result)
    {
        ArgumentNullException.ThrowIfNull(httpContext);
        ArgumentNullException.ThrowIfNull(result);

        // A successful result throws here, so a caller that reaches this helper on success fails
        // loudly instead of sending an empty problem.
        if (result.IsSuccess)
        {
            throw new InvalidOperationException($"Une résultat indiquant le succès de l'opération ne peut être converti en 'Problem'.");
        }

        // Uses the current Activity id, which ties the error to distributed tracing, and falls
        // back to the request's TraceIdentifier when no activity is running.
        var trace = Activity.Current?.Id ?? httpContext.TraceIdentifier;
        var error = result.AppError;

        // The status code comes from the error itself. The instance is the method and path joined
        // by a space, and the error is also repeated inside an errors array.
        return Results.Problem(
            detail: error.Message, // Obligatoire pour PostMan
            instance: $"{httpContext.Request.Method} {httpContext.Request.Path}",
            statusCode: (int)error.HttpStatusCode,
            extensions: new Dictionary<string, object?>
            {
                ["traceid"] = trace,
                ["errors"] = new[] { error }
            });
    }
}

using GallaTor.Domain.Primitives;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;

namespace GallaTor.Web.Api.FluentValidation;
/// <summary>
/// Méthode d'extensions de <see cref="ValidationFailure"/>
/// </summary>
public static class ValidationFailureExtensions
{
    /// <summary>
    ///  Représention des erreurs de validation sous forme d'un objet <see cref="ProblemDetails"/>
    /// </summary>
    /// <param name="validationErrors">Erreurs de validation</param>
    /// <param name="httpContext">Contexte http</param>
    /// <param name="traceId">Trace id</param>
    /// <returns></returns>
    public static ProblemDetails ToProblem(
        this IEnumerable<ValidationFailure> validationErrors,
        HttpContext httpContext,
        string traceId)
    {
        // Each failure becomes one error, keeping order and duplicates; with no failures the list
        // is empty but a 400 is still returned.
        List<Error> errors = [];

        foreach (ValidationFailure? validationError in validationErrors)
        {
            errors.Add(Error.CreateValidationError(validationError.PropertyName, validationError.ErrorMessage));
        }

        return new ProblemDetails
        {
            Status = StatusCodes.Status400BadRequest,
            Title = "Erreurs de validation",
            Type = "https://datatracker.ietf.org/doc/html/rfc7231#section-6.5.1",
            Instance = $"{httpContext.Request.Method} {httpContext.Request.Path}",
            Detail = "Une ou plusieurs erreurs de validation se sont produites dans le traitement de requête par le serveur.",
            Extensions = new Dictionary<string, dynamic?>()
            {
                { "traceid", traceId },
                { "errors", errors }
            }!
        };
    }
}

using GallaTor.Domain.Primitives;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SharpGrip.FluentValidation.AutoValidation.Endpoints.Results;
using System.Diagnostics;

namespace GallaTor.Web.Api.FluentValidation;
/// <summary>
/// Enhanced version of the default validation result factory which builds a <see cref="ProblemDetails"/> model with the validation errors.
/// </summary>
public sealed class EnhancedAutoValidationResultFactory : IFluentValidationAutoValidationResultFactory
{
    /// <summary>
    /// Factory pour la représention des erreurs de validation sous forme d'un objet <see cref="ProblemDetails"/>
    /// </summary>
    /// <param name="context">Contexte d'execution d'Endpoint</param>
    /// <param name="validationResult">Résultantte de la validation</param>
    /// <returns></returns>
    public IResult CreateResult(EndpointFilterInvocationContext context, ValidationResult validationResult)
    {
        // Same trace id rule as the exception handlers, so auto-validation and thrown validation
        // errors report ids the same way.
        var traceId = Activity.Current?.Id ?? context.HttpContext.TraceIdentifier;
        // Endpoint auto-validation and thrown validation exceptions share this conversion, so both
        // produce the same body.
        return Results.Problem(validationResult.Errors.ToProblem(context.HttpContext, traceId));
    }
}

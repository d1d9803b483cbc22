/*
 * Turns the domain Result types into minimal-API responses, one helper per HTTP verb or response
 * shape. Each helper sends a failed result to the shared Problem builder and maps a success to its
 * own response. Problem writes a ProblemDetails response whose status comes from the error itself.
 */
using System.Diagnostics;
using System.Net.Mime;
using System.Text;
using GallaTor.Domain.Primitives;
using Microsoft.AspNetCore.Http;
using System.IdentityModel.Tokens.Jwt;

namespace GallaTor.Web.Api;

public static class ResultExtensions
{
    /// <summary>
    /// On success, writes the token in compact serialized form as UTF-8 plain text with status 200,
    /// not as JSON.
    /// </summary>
    public static IResult ToJwtTokenResult(this Result<JwtSecurityToken> res, HttpContext httpContext)
    {
        if (res.IsFailure)
        {
            return Problem(httpContext, res.Error);
        }

        return Results.Text(
                    new JwtSecurityTokenHandler().WriteToken(res.Value),
                    MediaTypeNames.Text.Plain, 
                    Encoding.UTF8,
                    StatusCodes.Status200OK);
    }

    public static IResult ToPutResult(this Result res, HttpContext httpContext)
    {
        if (res.IsFailure)
        {
            return Problem(httpContext, res.Error);
        }
        return Results.Ok();
    }

    public static IResult ToPutResult<T>(this Result<T> res, HttpContext httpContext) 
    {
        if (res.IsFailure)
        {
            return Problem(httpContext, res.Error);
        }
        return Results.Ok(res.Value);
    }

    public static IResult ToPatchResult(this Result res, HttpContext httpContext)
    {
        if (res.IsFailure)
        {
            return Problem(httpContext, res.Error);
        }
        return Results.Ok();
    }

    public static IResult ToPatchResult<T>(this Result<T> res, HttpContext httpContext) 
    {
        if (res.IsFailure)
        {
            return Problem(httpContext, res.Error);
        }
        return Results.Ok(res.Value);
    }

    /// <summary>
    /// Tests !IsSuccess where the other helpers test IsFailure; callers get the same Problem
    /// response on failure.
    /// </summary>
    public static IResult ToPostResult(this Result res, HttpContext httpContext)
    {
        if (!res.IsSuccess)
        {
            return Problem(httpContext, res.Error);
        }
        return Results.Ok();
    }

    public static IResult ToPostResult<T>(this Result<T> res, HttpContext httpContext)
    {
        if (!res.IsSuccess)
        {
            return Problem(httpContext, res.Error);
        }
        return Results.Ok(res.Value);
    }

    /// <summary>
    /// Route values are supplied as a delegate and invoked only on success, so they can safely read
    /// data that exists only when the operation worked.
    /// </summary>
    public static IResult ToCreatedAtRoute<T>(this Result<T> res, HttpContext httpContext, string routeName, Func<object> routeValues)
    {
        if (!res.IsSuccess)
        {
            return Problem(httpContext, res.Error);
        }

        var rv = routeValues.Invoke();
        return Results.CreatedAtRoute(routeName, rv, res.Value);
    }

    public static IResult ToGetResult<T>(this Result<T> res, HttpContext httpContext) 
    {
        if (res.IsFailure)
        {
            return Problem(httpContext, res.Error);
        }
        return Results.Ok(res.Value);
    }

    /// <summary>
    /// The null is the entity tag, so no ETag header is sent; LastModified and
    /// EnableRangeProcessing still allow conditional and partial (Range) requests.
    /// </summary>
    public static IResult ToGetFileResult(this Result<FileResult> res, HttpContext httpContext) 
    {
        if (res.IsFailure)
        {
            return Problem(httpContext, res.Error);
        }

        var fileres = res.Value;
        return Results.File(fileres.Path,
                            fileres.ContentType,
                            fileres.FileDownloadName,
                            fileres.LastModified,
                            null,
                            fileres.EnableRangeProcessing);
    }
    public static IResult ToDeleteResult(this Result res, HttpContext httpContext)
    {
        if (res.IsFailure)
        {
            return Problem(httpContext, res.Error);
        }
        // A successful delete returns 204 with no body, unlike PUT, PATCH and POST, which return
        // 200.
        return Results.NoContent();
    }

    /// <summary>
    /// Only for results already known to have failed; a successful result throws instead of
    /// producing a response.
    /// </summary>
    public static IResult ToProblem(this Result res, HttpContext httpContext)
    {
        if (res.IsSuccess)
        {
            throw new InvalidOperationException("Un résultat sans erreur ne peut être traité par la méthode d'extension ToProblem().");
        }

        return Problem(httpContext, res.Error);
    }

    private static IResult Problem(HttpContext httpContext, Error error)
    {
        // Prefers the current Activity id so the value matches distributed tracing, and falls back
        // to the request's own identifier when no Activity exists.
        var traceId = Activity.Current?.Id ?? httpContext.TraceIdentifier;

        int? statusCode = (int)error.HttpStatusCode;
        var detail = error.Message;
        // The method plus the path identify the failing call, e.g. "GET
        // /v1/admin/db/cnxinfo/main".
        var instance = $"{httpContext.Request.Method} {httpContext.Request.Path}";

        // The error is sent as a one-element array under "errors", next to "traceid", so clients
        // can read the typed error as well as the standard detail text.
        return Results.Problem(detail: detail,
                               instance: instance,
                               statusCode: statusCode,
                               extensions: new Dictionary<string, object?>
                               {
                                   { "traceid", traceId },
                                   { "errors", new[] { error } }
                               });
    }
}

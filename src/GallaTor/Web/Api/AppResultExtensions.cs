using System.IdentityModel.Tokens.Jwt;
using System.Text;
using GallaTor.Domain.Primitives;
using Microsoft.AspNetCore.Http;

namespace GallaTor.Web.Api;

/// <summary>
/// Méthodes d'extension de la classe <see cref="AppResult"/> permettant de le convertir en <see cref="IResult"/>.
/// </summary>
public static class AppResultExtensions
{
    // ------------------------------------------
    // Applications spécifiques
    // ------------------------------------------

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/> (pour un type jeton de securité JWT).
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToJwtTokenResult(this AppResult<JwtSecurityToken> res, HttpContext httpContext)
    {
        // Failures become problem details, so clients must check the status code before reading
        // the body as a token.
        if (res.IsFailure)
        {
            return AppResultHelper.Problem(httpContext, res);
        }
        else
        {
            // The token is serialized to its compact form; the signing applied when it was built
            // is kept in this string.
            var tokenString = new JwtSecurityTokenHandler().WriteToken(res.Value);

            // The token is sent as UTF-8 plain text, not JSON, matching the text/plain type
            // declared by the login endpoint.
            return Results.Text
                (
                    tokenString,
                    contentType: "text/plain",
                    contentEncoding: Encoding.UTF8,
                    statusCode: StatusCodes.Status200OK
                );
        }
    }

    // ------------------------------------------
    // Méthodes relatives aux requêtes PUT
    // ------------------------------------------

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/> (pour un type <see cref="object"/>).
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToPutResult(this AppResult res, HttpContext httpContext)
    {
        // Success carries no body here, only a 200 status.
        if (res.IsSuccess) { return Results.Ok(); }
        else { return AppResultHelper.Problem(httpContext, res); }
    }

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/> (pour un type <typeparamref name="T"/>).
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToPutResult<T>(this AppResult<T> res, HttpContext httpContext)
    {
        // The value is serialized as the 200 body; a null value still yields 200.
        if (res.IsSuccess) { return Results.Ok(res.Value); }
        else { return AppResultHelper.Problem(httpContext, res); }
    }

    // ------------------------------------------
    // Méthodes relatives aux requêtes PATCH
    // ------------------------------------------

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/>.
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToPatchResult(this AppResult res, HttpContext httpContext)
    {
        // A successful PATCH without a value returns an empty 200, the same as PUT.
        if (res.IsSuccess) { return Results.Ok(); }
        else { return AppResultHelper.Problem(httpContext, res); }
    }

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/> (pour un type <typeparamref name="T"/>).
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToPatchResult<T>(this AppResult<T> res, HttpContext httpContext)
    {
        // The value is serialized as the 200 body; a null value still yields 200.
        if (res.IsSuccess) { return Results.Ok(res.Value); }
        else { return AppResultHelper.Problem(httpContext, res); }
    }

    // ------------------------------------------
    // Méthodes relatives aux requêtes POST
    // ------------------------------------------

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/>.
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToPostResult(this AppResult res, HttpContext httpContext)
    {
        // A successful POST without a value returns an empty 200, the same as PUT and PATCH.
        if (res.IsSuccess) { return Results.Ok(); }
        else { return AppResultHelper.Problem(httpContext, res); }
    }

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/> (pour un type <typeparamref name="T"/>).
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToPostResult<T>(this AppResult<T> res, HttpContext httpContext)
    {
        // The value is serialized as the 200 body; a null value still yields 200.
        if (res.IsSuccess) { return Results.Ok(res.Value); }
        else { return AppResultHelper.Problem(httpContext, res); }
    }

    // -----------------------------------------------
    // Méthodes relatives aux requêtes CreateAtRoute
    // -----------------------------------------------

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/> (pour un type <typeparamref name="T"/>).
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToCreatedAtRoute<T>(this AppResult<T> res, HttpContext httpContext, string routeName, Func<object> routeValues)
    {
        // Route values are produced only on success, so the delegate may read state that exists
        // only once creation succeeded.
        if (res.IsSuccess)
        {
            // The delegate runs once per call; an exception thrown here is not turned into problem
            // details.
            // Returns 201 with a Location header built from the named route and the given values,
            // and the value as the body.
            return Results.CreatedAtRoute(routeName, routeValues(), res.Value);
        }
        else
        {
            return AppResultHelper.Problem(httpContext, res);
        }
    }

    // ------------------------------------------
    // Méthodes relatives aux requêtes GET
    // ------------------------------------------

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/> (pour un type <typeparamref name="T"/>).
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToGetResult<T>(this AppResult<T> res, HttpContext httpContext)
    {
        // The value is serialized as the 200 body; a null value still yields 200.
        if (res.IsSuccess) { return Results.Ok(res.Value); }
        else { return AppResultHelper.Problem(httpContext, res); }
    }

    // ------------------------------------------
    // Méthodes relatives aux requêtes DELETE
    // ------------------------------------------

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/>.
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToDeleteResult(this AppResult res, HttpContext httpContext)
    {
        // Returns 204 with no body; any value the result held is dropped.
        if (res.IsSuccess) { return Results.NoContent(); }
        else { return AppResultHelper.Problem(httpContext, res); }
    }

    // ------------------------------------------
    // Méthodes relatives au traitement des erreurs
    // ------------------------------------------

    /// <summary>
    /// Converti le <see cref="AppResult"/> en <see cref="IResult"/>.
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToProblem(this AppResult res, HttpContext httpContext)
    {
        // Only for failures: a successful result reaching this method throws instead of producing
        // a response.
        if (!res.IsSuccess) 
        { 
            return AppResultHelper.Problem(httpContext, res); 
        }

        throw new InvalidOperationException($"Un résultat sans erreur ne peut être traité par la méthode d'extension {nameof(ToProblem)}().");
    }
}

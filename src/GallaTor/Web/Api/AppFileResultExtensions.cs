/*
 * Turns an AppFileResult into an HTTP response. On success it serves the file at res.Path with its
 * content type, download name, last-modified date, entity tag and range setting. On failure it
 * returns problem details from AppResultHelper.Problem.
 */
using GallaTor.Domain.Primitives;
using GallaTor.Net.Http.Headers;
using Microsoft.AspNetCore.Http;

namespace GallaTor.Web.Api;

public static class AppFileResultExtensions
{
    /// <summary>
    /// Converti l'<see cref="AppFileResult"/> en <see cref="FileResult"/>
    /// </summary>
    /// <param name="res"></param>
    /// <param name="httpContext"></param>
    /// <returns></returns>
    public static IResult ToGetFileResult(this AppFileResult res, HttpContext httpContext)
    {
        if (res.IsSuccess)
        {
            // The entity tag is converted to the ASP.NET Core type before it is passed to
            // Results.File.
            return Results.File
                (
                    res.Path,
                    contentType: res.ContentType,
                    fileDownloadName: res.FileDownloadName,
                    lastModified: res.LastModified,
                    entityTag: res.EntityTag.ToMicrosoftImplementation(),
                    enableRangeProcessing: res.EnableRangeProcessing
                );
        }
        else
        {
            return AppResultHelper.Problem(httpContext, res);
        }
    }
}

/*
 * Exposes version 1 administration endpoints under the "admin" route. A debug group returns the
 * authenticated user and the active configuration, and a database group returns the connection
 * settings for a referenced database. Each handler wraps a query in a Result and sends it through
 * MediatR with BindAsync. It then turns the outcome into a response with ToGetResult, so failures
 * become ProblemDetails responses.
 */
using MediatR;
using GallaTor.Administration.CurrentConfig;
using GallaTor.Administration.CurrentUser;
using GallaTor.Administration.Database;
using GallaTor.Data;
using GallaTor.Domain.Administration.DTOs;
using GallaTor.Domain.Primitives;
using GallaTor.Web.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Lordaren.Core.Security;

namespace Lordaren.Web.Api.Admin;

public sealed class AdminApiModule : BaseApiModule
{
    /// <summary>
    /// With versioning enabled and no base path, these endpoints live under v1/admin/...
    /// </summary>
    public AdminApiModule() : base("admin", 1)
    {
    }

    protected override void AddEndpoints(RouteGroupBuilder moduleGroup)
    {
        MapDebugEndpoints(moduleGroup);
        MapDatabaseEndpoints(moduleGroup);
    }

    // Debug endpoints
    //----------------
    private void MapDebugEndpoints(IEndpointRouteBuilder app)
    {
        var debug = app.MapGroup("/debug").WithTags(BuildTag("Debug"));

        // Builds the query from the request's ClaimsPrincipal and the claim types the token
        // builder writes, so it reports the identity carried by the JWT. The null-forgiving
        // operator assumes a request context is always present here.
        debug.MapGet("/user", async (ISender sender, IHttpContextAccessor httpContextAccessor)
                => await Result.Create(new CurrentUserQuery(httpContextAccessor.HttpContext!.User,
                                                            LordarenClaimTypes.IdUser,
                                                            LordarenClaimTypes.NomPrenom,
                                                            LordarenClaimTypes.Login))
                                .BindAsync(query => sender.Send(query))
                                .ToGetResult(httpContextAccessor.HttpContext!))
             .WithName("Admin_Debug_CurrentUser")
             .WithSummary("Permet de connaitre l'utilisateur actuellement authentifié.")
             .WithDescription("Il 'agit de l'utilisateur du Jwt Token.")
             .Produces<CurrentUserResponse>();

        debug.MapGet("/config", async (ISender sender, HttpContext context)
                => await Result.Create(new CurrentConfigQuery())
                                .BindAsync(query => sender.Send(query))
                                .ToGetResult(context))
             .WithName("Admin_Debug_CurrentConfig")
             .WithSummary("Permet d'obtenir la configuration actuellement utilisée.")
             .Produces<CurrentConfigResponse>();
    }

    // Database config
    //----------------
    private void MapDatabaseEndpoints(IEndpointRouteBuilder app)
    {

        // The raw string id from the route is wrapped in DBId before the query is sent; Produces
        // documents the IDbSettings response shape for OpenAPI.
        app.MapGroup("/db")
            .WithTags(BuildTag("Manage databases"))
            .MapGet("cnxinfo/{id}", async (string id, ISender sender, HttpContext context)
                    => await Result.Create(new DbSettingsQuery(new DBId(id)))
                                    .BindAsync(query => sender.Send(query))
                                    .ToGetResult(context))
             .WithName("Admin_GetDBCnxInfo")
             .WithSummary("Permet d'obtenir la configuration actuellement utilisée pour la connexion à une base de données référencée au niveau de l'API.")
             .Produces<IDbSettings>();
    }
}

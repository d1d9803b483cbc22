/*
 * Registers the administration endpoints: two debug GETs that report the authenticated user and
 * the configuration in use, and one GET that returns a referenced database's connection settings
 * by id. Each handler builds a query, sends it through IAppMessenger, and turns the result into a
 * 200 with the value or a problem response via ToGetResult.
 */
using GallaTor.Administration.DTOs;
using GallaTor.Administration.Messaging;
using GallaTor.Data;
using GallaTor.Messaging;
using GallaTor.Web.Api;
using Lordaren.Core.Security;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Lordaren.Administration.ApiModules;

/// <summary>
/// Points d'accès relatifs à l'administration de l'API.
/// </summary>
public sealed class AdminApiModule : BaseApiModule
{
    public AdminApiModule() : base("admin", new[] { 1 })
    {
    }

    /// <summary>
    /// Both groups are mapped under the module group, so they inherit its route prefix and whatever
    /// settings the base class put on it.
    /// </summary>
    protected override void AddEndpoints(RouteGroupBuilder moduleGroup)
    {
        MapDebugEndpoints(moduleGroup);
        MapDatabaseEndpoints(moduleGroup);
    }

    private void MapDebugEndpoints(IEndpointRouteBuilder app)
    {
        var debugGroup = app.MapGroup("/debug").WithTags(BuildTag("Debug"));

        debugGroup.MapGet("/user", async (IAppMessenger messenger, IHttpContextAccessor httpContextAccessor) =>
            {
                // The query carries the request's ClaimsPrincipal and the claim types IdUser,
                // NomPrenom and Login from LordarenClaimTypes. HttpContext is read from the
                // accessor and assumed non-null during a request.
                var query = new CurrentUserQuery
                    (
                        httpContextAccessor.HttpContext!.User,
                        LordarenClaimTypes.IdUser,
                        LordarenClaimTypes.NomPrenom,
                        LordarenClaimTypes.Login
                    );

                var res = await messenger.SendAsync<CurrentUserResponse>(query);
                // A failed query becomes problem details whose status code comes from its error.
                return res.ToGetResult(httpContextAccessor.HttpContext);
            })
            .WithName("Admin_Debug_CurrentUser")
            .WithSummary("Permet de connaitre l'utilisateur actuellement authentifié.")
            .WithDescription("Il 'agit de l'utilisateur du Jwt Token.")
            .Produces<CurrentUserResponse>();

        // This handler takes HttpContext directly instead of IHttpContextAccessor; inside a
        // request both give the same context.
        debugGroup.MapGet("/config", async (IAppMessenger messenger, HttpContext context) =>
            {
                var res = await messenger.SendAsync<CurrentConfigResponse>(new CurrentConfigQuery());
                return res.ToGetResult(context);
            })
            .WithName("Admin_Debug_CurrentConfig")
            .WithSummary("Permet d'obtenir la configuration actuellement utilisée.")
            .Produces<CurrentConfigResponse>();
    }

    private void MapDatabaseEndpoints(IEndpointRouteBuilder app)
    {
        // The full route is cnxinfo/{id} under /db. The id is bound from the path as a string and
        // wrapped in DBId before the query is sent.
        app.MapGroup("/db")
            .WithTags(BuildTag("Manage databases"))
            .MapGet("cnxinfo/{id}", async (string id, IAppMessenger messenger, HttpContext context) =>
            {
                var res = await messenger.SendAsync<IDbSettings>(new DbSettingsQuery(new DBId(id)));
                return res.ToGetResult(context);
            })
            .WithName("Admin_GetDBCnxInfo")
            .WithSummary("Permet d'obtenir la configuration actuellement utilisée pour la connexion à une base de données référencée au niveau de l'API.")
            .Produces<IDbSettings>();
    }
}

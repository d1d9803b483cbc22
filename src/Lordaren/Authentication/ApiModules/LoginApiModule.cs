/*
 * Exposes the login endpoint. It is a POST whose JSON body is a LoginRequest, which is sent as a
 * JwtLoginCommand through IAppMessenger. The answer is the serialized JWT as plain text, or
 * problem details on failure.
 */
using System.IdentityModel.Tokens.Jwt;
using GallaTor.Authentication.Messaging;
using GallaTor.Domain.Authentication.DTOs;
using GallaTor.Messaging;
using GallaTor.Web.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace Lordaren.Authentication.ApiModules;

/// <summary>
/// Points d'accès relatifs à l'authentification des utilisateurs.
/// </summary>
public sealed class LoginApiModule : BaseApiModule
{
    /// <summary>
    /// Unlike AdminApiModule, the base module receives an empty string instead of a segment name.
    /// </summary>
    public LoginApiModule() : base(string.Empty, new[] { 1 })
    {
    }

    protected override void AddEndpoints(RouteGroupBuilder moduleGroup)
    {
        MapLoginEndpoints(moduleGroup);
    }

    private static void MapLoginEndpoints(IEndpointRouteBuilder app)
    {
        // AllowAnonymous is needed because callers have no token yet. If the app requires
        // authentication by default, the login request would be refused without it.
        app.MapGroup("/login")
            .WithTags("-- Login --")
            .AllowAnonymous()
            .MapPost("/", async ([FromBody] LoginRequest data, IAppMessenger messenger, HttpContext context) =>
            {
                // The handler's failure results, such as an unknown application or a wrong
                // password, come back as problem details from ToJwtTokenResult.
                var res = await messenger.SendAsync<JwtSecurityToken>(new JwtLoginCommand(data));
                return res.ToJwtTokenResult(context);
            })
            .WithName("Login")
            .WithSummary("Permet d'authentifier un utilisateur sur une application par le biais de la délivrance d'un JWT Token")
            .Produces<string>(StatusCodes.Status200OK, "text/plain");
    }
}

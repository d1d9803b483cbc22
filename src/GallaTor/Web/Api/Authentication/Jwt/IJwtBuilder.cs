using System.IdentityModel.Tokens.Jwt;
using GallaTor.Domain.Authorization.Entities;

namespace GallaTor.Web.Api.Authentication.Jwt;

/// <summary>
/// Construit un jeton JWT signé.
/// </summary>
public interface IJwtBuilder
{
    JwtSecurityToken BuildJwtToken();
}

/// <summary>
/// Crée le <see cref="IJwtBuilder"/> d'un utilisateur sur une application.
/// </summary>
public interface IJwtBuilderFactory
{
    IJwtBuilder Create(IApplication application, IUser user);
}

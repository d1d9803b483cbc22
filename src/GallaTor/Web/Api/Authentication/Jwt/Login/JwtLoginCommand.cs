using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authentication.DTOs;
using GallaTor.Domain.Primitives;
using System.IdentityModel.Tokens.Jwt;

namespace GallaTor.Web.Api.Authentication.Jwt.Login;
/// <summary>
/// Requête d'authentification utilisée par les modules d'API Jwt pour un besoin d'authentification directement à l'API Lordaren
/// </summary>
/// <param name="Data">Données de la requête de demande de token</param>
public sealed record JwtLoginCommand(LoginRequest Data)
    : IAppCommand<Result<JwtSecurityToken>>;

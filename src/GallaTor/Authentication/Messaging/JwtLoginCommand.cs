using System.IdentityModel.Tokens.Jwt;
using GallaTor.Domain.Authentication.DTOs;
using GallaTor.Messaging.Abstractions;

namespace GallaTor.Authentication.Messaging;

/// <summary>
/// Commande permettant d'obtenir un jeton JWT à partir d'une demande de connexion.
/// </summary>
/// <param name="Data"></param>
public sealed record JwtLoginCommand(LoginRequest Data) : IAppCommand<JwtSecurityToken>;

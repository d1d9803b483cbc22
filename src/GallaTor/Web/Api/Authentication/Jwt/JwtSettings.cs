using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace GallaTor.Web.Api.Authentication.Jwt;

/// <summary>
/// Paramètres des jetons JWT (section "Jwt" de la configuration), pour leur signature comme pour leur validation.
/// </summary>
public sealed class JwtSettings
{
    public string Issuer { get; set; } = string.Empty;

    public string Audience { get; set; } = string.Empty;

    /// <summary>
    /// Clé de signature HMAC-SHA256 (32 octets au moins).
    /// </summary>
    public string SigningKey { get; set; } = string.Empty;

    /// <summary>
    /// Durée de validité d'un jeton, en minutes.
    /// </summary>
    public int LifetimeMinutes { get; set; }

    public SymmetricSecurityKey GetSecurityKey() => new(Encoding.UTF8.GetBytes(SigningKey));
}

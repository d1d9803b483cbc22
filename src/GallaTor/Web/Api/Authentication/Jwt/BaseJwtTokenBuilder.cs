using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;

namespace GallaTor.Web.Api.Authentication.Jwt;

/// <summary>
/// Classe de base des constructeurs de jetons JWT : émetteur, audience et durée de vie viennent des
/// <see cref="JwtSettings"/>, les claims de la classe dérivée.
/// </summary>
public abstract class BaseJwtTokenBuilder : IJwtBuilder
{
    private readonly JwtSettings _jwtSettings;

    protected BaseJwtTokenBuilder(JwtSettings jwtSettings)
    {
        _jwtSettings = jwtSettings;
    }

    protected abstract Claim[] PopulateAdditionalClaims();

    public JwtSecurityToken BuildJwtToken()
    {
        var now = DateTime.UtcNow;
        return new JwtSecurityToken
            (
                _jwtSettings.Issuer,
                _jwtSettings.Audience,
                PopulateAdditionalClaims(),
                notBefore: now,
                expires: now.AddMinutes(_jwtSettings.LifetimeMinutes),
                signingCredentials: new SigningCredentials(_jwtSettings.GetSecurityKey(), SecurityAlgorithms.HmacSha256)
            );
    }
}

/*
 * Creates one LordarenJwtBuilder per call, sharing the JWT settings given at construction, because
 * each builder carries a specific application and user.
 */
using GallaTor.Domain.Authorization.Entities;
using GallaTor.Web.Api.Authentication.Jwt;

namespace Lordaren.Web.Api.Authentication.Jwt;

public sealed class LordarenJwtBuilderFactory : IJwtBuilderFactory
{
    private readonly JwtSettings _jwtConfig;
    
    public LordarenJwtBuilderFactory(JwtSettings jwtConfig)
    {
        _jwtConfig = jwtConfig;
    }
    
    public IJwtBuilder Create(IApplication application, IUser user) 
        => new LordarenJwtBuilder(_jwtConfig, application, user);
}

/*
 * Adds the application, the user's identity, and the user's roles as extra claims on top of what
 * the base JWT builder produces. It is built per login with a specific application and user.
 */
using System.Security.Claims;
using GallaTor.Domain.Authorization.Entities;
using GallaTor.Web.Api.Authentication.Jwt;
using Lordaren.Core.Security;

namespace Lordaren.Web.Api.Authentication.Jwt;

public sealed class LordarenJwtBuilder : BaseJwtTokenBuilder
{
    private IApplication _app;
    private IUser _user;
    
    public LordarenJwtBuilder(JwtSettings jwtConfig, IApplication app, IUser user) : base(jwtConfig)
    {
        _app = app;
        _user = user;
    }

    protected override Claim[] PopulateAdditionalClaims()
    {
        var claimList = new List<Claim>
        {
            new (LordarenClaimTypes.IdApplication.CId, _app.Id.AppId.ToString()),
            new (LordarenClaimTypes.Login.CId, _user.Login),
            new (LordarenClaimTypes.IdUser.CId, _user.Id.UsrId.ToString()),
            new (LordarenClaimTypes.NomPrenom.CId, $"{_user.Nom} {_user.Prenom}".Trim()),
            new (LordarenClaimTypes.Courriel.CId, _user.Courriel),
            new (LordarenClaimTypes.IsAdmin.CId, _user.IsAdministrator.GetHashCode().ToString()),
        }; 

        var rolesCount = 0;
        if (_user.Roles.Count > 0)
        {
            // Emits one claim per role, all sharing the same claim type, so the token carries the
            // roles as a multi-valued claim.
            foreach (var role in _user.Roles)
            {
                claimList.Add(new (LordarenClaimTypes.Roles.CId, role.RolId.ToString()));
                rolesCount++;
            }
        }

        // A user with no roles still gets one Roles claim with an empty value, so the claim type
        // is always present in the token.
        if (rolesCount == 0)
        {
            claimList.Add(new (LordarenClaimTypes.Roles.CId, string.Empty));
        }

        return claimList.ToArray();
    }
}

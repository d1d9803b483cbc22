using Lordaren.Core.Security;
using Microsoft.AspNetCore.Authorization;
using System.Security.Claims;

namespace GallaTor.Web.Api.Authorization;

/// <summary>
/// Implémentation personnalisé de <see cref="AuthorizationHandler{TRequirement}"/>
/// </summary>
public sealed class RessourceRequirementAuthorizationHandler : AuthorizationHandler<RessourceRequirement>
{
    /// <inheritdoc/>
    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context,
                                                   RessourceRequirement requirement)
    {
        ClaimsPrincipal user = context.User;

        // A user carrying the admin claim type succeeds whatever its value; no other claim leads
        // to success here.
        if (user.HasClaim(c => c.Type == LordarenClaimTypes.IsAdmin.CId))
        {
            context.Succeed(requirement);
        }

        // The role values are collected but not used in any decision.
        List<string>? roles = user.Claims.Where(x => x.Type == LordarenClaimTypes.Roles.CId).Select(x => x.Value).ToList();

        return Task.CompletedTask;
    }
}

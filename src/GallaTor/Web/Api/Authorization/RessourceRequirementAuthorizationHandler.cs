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

        // Only an administrator (admin claim "1") succeeds; no other claim leads to success here.
        if (user.HasClaim(LordarenClaimTypes.IsAdmin.CId, "1"))
        {
            context.Succeed(requirement);
        }

        return Task.CompletedTask;
    }
}

/*
 * Reads the authenticated user's id, full name and login from a claims principal and returns them
 * as a successful result. The query's three claim types choose which claims are read, and the
 * handler never fails.
 */
using System.Security.Claims;
using GallaTor.Administration.DTOs;
using GallaTor.Domain.Primitives;
using GallaTor.Messaging.Abstractions;
using Lordaren.Core.Security;

namespace GallaTor.Administration.Messaging;

/// <summary>
/// Requête de l'utilisateur authentifié, lu dans les claims indiqués.
/// </summary>
public sealed record CurrentUserQuery(ClaimsPrincipal User, LordarenClaimType IdUser, LordarenClaimType NomPrenom, LordarenClaimType Login)
    : IAppCommand<CurrentUserResponse>;

public sealed class CurrentUserQueryHandler : IAppCommandHandler<CurrentUserQuery, CurrentUserResponse>
{
    public Task<AppResult<CurrentUserResponse>> HandleAsync(CurrentUserQuery command, CancellationToken cancellationToken)
    {
        var user = command.User;
        // FindFirst keeps only the first claim of each type, and a missing claim becomes null
        // through ?.Value rather than an error.
        var response = new CurrentUserResponse
            (
                user.FindFirst(command.IdUser.CId)?.Value,
                user.FindFirst(command.NomPrenom.CId)?.Value,
                user.FindFirst(command.Login.CId)?.Value
            );
        // No I/O happens here, so Task.FromResult meets the async handler contract.
        return Task.FromResult(AppResult.Success(response));
    }
}

/*
 * Authenticates a login request and issues a JWT. It looks up the application by code, then the
 * user by login, then checks the password and the active flag, returning a failed AppResult at the
 * first check that does not pass. On success it builds the token from the application and user and
 * records the user's last authentication request. It then reloads the user so the log shows the
 * value the update wrote, and returns the token.
 */
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using GallaTor.Authentication.Messaging;
using GallaTor.Authorization.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Messaging.Abstractions;
using GallaTor.Web.Api.Authentication.Jwt;
using Lordaren.Auth.Repositories;
using Microsoft.Extensions.Logging;

namespace Lordaren.Authentication.Handlers;

/// <summary>
/// Traite la demande de connexion d'un utilisateur et lui délivre un jeton JWT.
/// </summary>
public sealed class JwtLoginCommandHandler : IAppCommandHandler<JwtLoginCommand, JwtSecurityToken>
{
    private readonly IUserRepository _usersRepository;
    private readonly IApplicationRepository _applicationsRepository;
    private readonly IJwtBuilderFactory _jwtBuilderFactory;
    private readonly ILogger<JwtLoginCommandHandler> _logger;

    public JwtLoginCommandHandler(IUserRepository usersRepository, IApplicationRepository applicationsRepository, IJwtBuilderFactory jwtBuilderFactory, ILogger<JwtLoginCommandHandler> logger)
    {
        _usersRepository = usersRepository;
        _applicationsRepository = applicationsRepository;
        _jwtBuilderFactory = jwtBuilderFactory;
        _logger = logger;
    }

    public async Task<AppResult<JwtSecurityToken>> HandleAsync(JwtLoginCommand command, CancellationToken cancellationToken)
    {
        var data = command.Data;

        // An unknown application code fails before any user lookup, with an error that names the
        // code.
        var app = await _applicationsRepository.GetByCodeAsync(data.ApplicationCode, cancellationToken);
        if (app is null)
        {
            return AppResult.Failure<JwtSecurityToken>(AuthErrors.Application.NotFound(data.ApplicationCode));
        }

        // An unknown login fails with the same error as a wrong password, so the answer does not
        // tell which accounts exist.
        var user = await _usersRepository.GetByLoginAsync(data.Login, cancellationToken);
        if (user is null)
        {
            return AppResult.Failure<JwtSecurityToken>(AuthErrors.User.AuthenticationFailed(data.Login));
        }

        // The password check is delegated to the repository by user id; the handler never compares
        // passwords itself.
        if (!await _usersRepository.VerifyPasswordAsync(user.Id, data.Password, cancellationToken))
        {
            return AppResult.Failure<JwtSecurityToken>(AuthErrors.User.AuthenticationFailed(data.Login));
        }

        // An inactive user is refused only after the password is checked.
        if (!user.Active)
        {
            return AppResult.Failure<JwtSecurityToken>(AuthErrors.User.NotActive(user.Id));
        }

        // The factory receives both the application and the user, so the token's content can
        // depend on both.
        var builder = _jwtBuilderFactory.Create(app, user);
        var token = builder.BuildJwtToken();

        // The last-auth stamp is written only after the token exists, so any earlier failure
        // leaves it unchanged.
        await _usersRepository.UpdateLastAuthRequestAsync(user.Id, cancellationToken);

        user = await _usersRepository.GetByIdAsync(user.Id, cancellationToken);

        // The date uses the invariant culture's general pattern so the log text does not vary with
        // the server locale; a null LastAuthRequest is logged as null.
        _logger.LogInformation
            (
                "L'utilisateur '{Login}' s'est connecté au niveau de l'application '{Nom}' et a obtenu un token le {LastAuthRequest}.",
                user.Login,
                app.Nom,
                user.LastAuthRequest?.ToString("G", CultureInfo.InvariantCulture)
            );

        return AppResult.Success(token);
    }
}

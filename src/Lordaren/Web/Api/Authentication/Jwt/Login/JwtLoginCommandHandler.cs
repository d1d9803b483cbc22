/*
 * Handles a login command by checking the application, the user's credentials, and account status
 * in turn, and returns a signed JWT on success. Each failed check returns a failure Result at
 * once, so later steps run only for an active user with the correct password. After building the
 * token it records the login time and reloads the user to log that time.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Web.Api.Authentication.Jwt;
using GallaTor.Web.Api.Authentication.Jwt.Login;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using Microsoft.Extensions.Logging;
using System.IdentityModel.Tokens.Jwt;

namespace Lordaren.Web.Api.Authentication.Jwt.Login;

public class JwtLoginCommandHandler : IAppCommandHandler<JwtLoginCommand, Result<JwtSecurityToken>>
{
    private readonly IUserRepository _usersRepository;
    private readonly IApplicationRepository _applicationsRepository;
    private readonly IJwtBuilderFactory _jwtBuilderFactory;
    private readonly ILogger<JwtLoginCommandHandler> _logger;

    public JwtLoginCommandHandler(IUserRepository usersRepository,
        IApplicationRepository applicationsRepository,
        IJwtBuilderFactory jwtBuilderFactory,
        ILogger<JwtLoginCommandHandler> logger)
    {
        _usersRepository = usersRepository;
        _applicationsRepository = applicationsRepository;
        _jwtBuilderFactory = jwtBuilderFactory;
        _logger = logger;
    }

    public async Task<Result<JwtSecurityToken>> Handle(JwtLoginCommand request, CancellationToken cancellationToken)
    {
        var loginRequest = request.Data;

        var application = await _applicationsRepository.GetByCodeAsync(loginRequest.ApplicationCode, cancellationToken);
        if (application is null)
        {
            return Result.Failure<JwtSecurityToken>(AuthErrors.Application.NotFound(loginRequest.ApplicationCode));
        }

        // An unknown login and a wrong password both return the same AuthenticationFailed error,
        // so the caller cannot tell which check failed.
        var userAttempt = await _usersRepository.GetByLoginAsync(loginRequest.Login, cancellationToken);
        if (userAttempt is null)
        {
            return Result.Failure<JwtSecurityToken>(AuthErrors.User.AuthenticationFailed(loginRequest.Login));
        }

        var isAuthorized = await _usersRepository.VerifyPasswordAsync(userAttempt.Id, loginRequest.Password, cancellationToken);
        if (isAuthorized is false)
        {
            return Result.Failure<JwtSecurityToken>(AuthErrors.User.AuthenticationFailed(loginRequest.Login));
        }

        // Checked only after the password is verified, so account status is revealed only to
        // someone who knows the password.
        if (!userAttempt.Active)
        {
            return Result.Failure<JwtSecurityToken>(AuthErrors.User.NotActive(userAttempt.Id));
        }

        // build jwt token
        var jwtBuilder=_jwtBuilderFactory.Create(application, userAttempt);
        var jwtToken = jwtBuilder.BuildJwtToken();

        // Enregistre la date et heure de connexion de l'utilisateur
        await _usersRepository.UpdateLastAuthRequestAsync(userAttempt.Id, cancellationToken);

        // Reloaded after UpdateLastAuthRequestAsync because userAttempt still holds the earlier
        // LastAuthRequest; the "G" format is the culture's general date and time pattern.
        var user = await _usersRepository.GetByIdAsync(userAttempt.Id!, cancellationToken);
        _logger.LogInformation("L'utilisateur '{Login}' s'est connecté au niveau de l'application '{Nom}' et a obtenu un token le {LastAuthRequest}.",
            user!.Login, application.Nom, user.LastAuthRequest?.ToString("G"));

        return Result.Success(jwtToken);
    }
}

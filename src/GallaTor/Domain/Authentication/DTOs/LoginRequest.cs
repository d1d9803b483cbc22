using FluentValidation;

namespace GallaTor.Domain.Authentication.DTOs;

/// <summary>
/// Demande de connexion d'un utilisateur à une application.
/// </summary>
/// <param name="ApplicationCode">Code de l'application</param>
/// <param name="Login">Identifiant de l'utilisateur</param>
/// <param name="Password">Mot de passe de l'utilisateur</param>
public sealed record LoginRequest(string ApplicationCode, string Login, string Password);

/// <summary>
/// Validation d'une <see cref="LoginRequest"/> : chaque champ est obligatoire.
/// </summary>
public sealed class LoginRequestValidator : AbstractValidator<LoginRequest>
{
    public LoginRequestValidator()
    {
        RuleFor(x => x.ApplicationCode).NotEmpty();
        RuleFor(x => x.Login).NotEmpty();
        RuleFor(x => x.Password).NotEmpty();
    }
}

namespace GallaTor.Domain.Authorization.Entities;

/// <summary>
/// Identifiant d'une application.
/// </summary>
public readonly record struct ApplicationId(int AppId);

/// <summary>
/// Application sur laquelle un utilisateur s'authentifie.
/// </summary>
public interface IApplication
{
    ApplicationId Id { get; }

    string Nom { get; }
}

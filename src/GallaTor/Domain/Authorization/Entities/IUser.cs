namespace GallaTor.Domain.Authorization.Entities;

/// <summary>
/// Identifiant d'un utilisateur.
/// </summary>
public readonly record struct UserId(int UsrId);

/// <summary>
/// Identifiant d'un rôle.
/// </summary>
public readonly record struct RoleId(int RolId);

/// <summary>
/// Utilisateur pouvant s'authentifier.
/// </summary>
public interface IUser
{
    UserId Id { get; }

    string Login { get; }

    string Nom { get; }

    string Prenom { get; }

    string Courriel { get; }

    bool IsAdministrator { get; }

    bool Active { get; }

    /// <summary>
    /// Date et heure (UTC) de la dernière demande d'authentification réussie.
    /// </summary>
    DateTime? LastAuthRequest { get; }

    IReadOnlyCollection<RoleId> Roles { get; }
}

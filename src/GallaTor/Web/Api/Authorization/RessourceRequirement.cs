using GallaTor.Security;
using Microsoft.AspNetCore.Authorization;

namespace GallaTor.Web.Api.Authorization;

/// <summary>
/// Implémentaion de <see cref="IAuthorizationRequirement"/> pour utilisation de l'autorisation basée sur les fonctionnalités (Claims) de l'utilisateur
/// </summary>
public class RessourceRequirement : IAuthorizationRequirement
{
    /// <summary>
    /// Constructeur de la classe de requirement d'autorisation pour vérifier les droits du client par rapport aux fonctionnalités intégrées dans ses claims
    /// </summary>
    /// <param name="resource">Ressource sur laquelle portent les autorisations</param>
    /// <param name="permission">Droit nécessaire</param>
    public RessourceRequirement(string resource, PermissionMode permission)
    {
        // Stored as given; the name and mode are compared only by the authorization handler.
        Resource = resource;
        Permission = permission;
    }

    /// <summary>
    /// Nom de la ressource sur laquelle se base les autorisations dynamiques
    /// </summary>
    public string Resource { get; }
    /// <summary>
    /// Droits nécessaires à valider pour les autorisations dynamiques
    /// </summary>
    public PermissionMode Permission { get; }
}

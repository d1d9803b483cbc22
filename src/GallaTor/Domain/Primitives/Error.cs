using System.Net;

namespace GallaTor.Domain.Primitives;

/// <summary>
/// Erreur fonctionnelle renvoyée par un traitement, avec le statut HTTP qui la représente.
/// </summary>
/// <param name="Code">Code de l'erreur (nom de la propriété pour une erreur de validation)</param>
/// <param name="Message">Message de l'erreur</param>
/// <param name="HttpStatusCode">Statut HTTP de la réponse en échec</param>
public sealed record Error(string Code, string Message, HttpStatusCode HttpStatusCode)
{
    /// <summary>
    /// Crée une erreur de validation (400) portant sur une propriété.
    /// </summary>
    public static Error CreateValidationError(string property, string message)
        => new(property, message, HttpStatusCode.BadRequest);
}

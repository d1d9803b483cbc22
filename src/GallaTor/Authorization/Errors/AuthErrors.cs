/*
 * Factories for authentication errors, grouped by subject. Each builds an Error with a fixed code,
 * a message naming the value at fault and the HTTP status the failed response carries.
 */
using System.Net;
using GallaTor.Domain.Authorization.Entities;
using GallaTor.Domain.Primitives;

namespace GallaTor.Authorization.Errors;

/// <summary>
/// Erreurs de l'authentification.
/// </summary>
public static class AuthErrors
{
    public static class Application
    {
        public static Error NotFound(string code)
            => new("Application.NotFound", $"L'application '{code}' n'existe pas.", HttpStatusCode.NotFound);
    }

    public static class User
    {
        /// <summary>
        /// Answers 403: the user is known but not allowed in.
        /// </summary>
        public static Error NotActive(UserId userId)
            => new("User.NotActive", $"L'utilisateur d'identifiant {userId.UsrId} n'est pas actif.", HttpStatusCode.Forbidden);

        /// <summary>
        /// Identifies the user by login rather than UserId and answers 401.
        /// </summary>
        public static Error AuthenticationFailed(string login)
            => new("User.AuthenticationFailed", $"L'authentification de l'utilisateur '{login}' a échoué.", HttpStatusCode.Unauthorized);
    }
}

namespace GallaTor.Net.Http.Headers;

/// <summary>
/// Méthodes d'extension de <see cref="System.Net.Http.Headers.EntityTagHeaderValue"/>.
/// </summary>
public static class EntityTagHeaderValueExtensions
{
    /// <summary>
    /// Convertit l'entity tag de System.Net.Http en celui d'ASP.NET Core (null reste null).
    /// </summary>
    public static Microsoft.Net.Http.Headers.EntityTagHeaderValue? ToMicrosoftImplementation(this System.Net.Http.Headers.EntityTagHeaderValue? entityTag)
        => entityTag is null ? null : new(entityTag.Tag, entityTag.IsWeak);
}

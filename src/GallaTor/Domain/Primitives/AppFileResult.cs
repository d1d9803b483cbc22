using System.Net.Http.Headers;

namespace GallaTor.Domain.Primitives;

/// <summary>
/// Résultat d'un traitement désignant un fichier à servir, ou l'erreur qui l'en empêche.
/// </summary>
public sealed class AppFileResult : IAppResult
{
    public bool IsSuccess => AppError is null;

    public Error? AppError { get; init; }

    public string Path { get; init; } = string.Empty;

    public string? ContentType { get; init; }

    public string? FileDownloadName { get; init; }

    public DateTimeOffset? LastModified { get; init; }

    public EntityTagHeaderValue? EntityTag { get; init; }

    public bool EnableRangeProcessing { get; init; }
}

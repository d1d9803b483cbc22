namespace GallaTor.Administration.DTOs;

/// <summary>
/// Configuration utilisée : nom de l'environnement et sources de configuration, sans leurs valeurs.
/// </summary>
public sealed record CurrentConfigResponse(string Environment, IReadOnlyList<string> Sources);

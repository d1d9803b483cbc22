namespace GallaTor.Data;

/// <summary>
/// Identifiant d'une base de données référencée dans la section "Databases" de la configuration.
/// </summary>
/// <param name="Value">Nom de l'entrée (ex. "Lordaren")</param>
public sealed record DBId(string Value);

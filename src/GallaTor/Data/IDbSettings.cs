namespace GallaTor.Data;

/// <summary>
/// Paramètres de connexion à une base de données.
/// </summary>
public interface IDbSettings
{
    string ConnectionString { get; }
}

/// <summary>
/// Paramètres de connexion d'une entrée de la section "Databases", liés depuis la configuration.
/// </summary>
public sealed class DbSettings : IDbSettings
{
    public string ConnectionString { get; set; } = string.Empty;
}

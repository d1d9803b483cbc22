using GallaTor.Data;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Options;

namespace Lordaren.Auth.Repositories;

/// <summary>
/// Base SQLite de Lordaren, dont les paramètres sont l'entrée "Lordaren" de la section "Databases".
/// </summary>
public sealed class LordarenDatabase(IOptions<Dictionary<string, DbSettings>> databases)
{
    private readonly string _connectionString = databases.Value["Lordaren"].ConnectionString;

    public async Task<SqliteConnection> OpenAsync(CancellationToken cancellationToken)
    {
        var connection = new SqliteConnection(_connectionString);
        await connection.OpenAsync(cancellationToken);
        return connection;
    }

    /// <summary>
    /// Applique le schéma (Lordaren.sql) : tables manquantes, application et utilisateur de démonstration.
    /// </summary>
    public async Task ApplySchemaAsync()
    {
        using var reader = new StreamReader(typeof(LordarenDatabase).Assembly.GetManifestResourceStream("Lordaren.sql")!);
        await using var connection = await OpenAsync(CancellationToken.None);
        await using var command = connection.CreateCommand();
        command.CommandText = await reader.ReadToEndAsync();
        await command.ExecuteNonQueryAsync();
    }
}

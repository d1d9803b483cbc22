/*
 * Looks up an application by its code in the SQLite Applications table and returns its id and name
 * as an IApplication, or null when no row matches. Each call opens its own connection through
 * LordarenDatabase, and the connection, command and reader are disposed when the method returns.
 */
using GallaTor.Domain.Authorization.Entities;
using ApplicationId = GallaTor.Domain.Authorization.Entities.ApplicationId;

namespace Lordaren.Auth.Repositories;

public interface IApplicationRepository
{
    Task<IApplication?> GetByCodeAsync(string code, CancellationToken cancellationToken);
}

public sealed record Application(ApplicationId Id, string Nom) : IApplication;

/// <summary>
/// Applications enregistrées dans la base SQLite.
/// </summary>
public sealed class SqliteApplicationRepository(LordarenDatabase database) : IApplicationRepository
{
    public async Task<IApplication?> GetByCodeAsync(string code, CancellationToken cancellationToken)
    {
        await using var connection = await database.OpenAsync(cancellationToken);
        await using var command = connection.CreateCommand();
        // The code is bound as the $code parameter instead of being put into the SQL text.
        command.CommandText = "SELECT AppId, Nom FROM Applications WHERE Code = $code";
        command.Parameters.AddWithValue("$code", code);
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        // Only the first row is read, so if several rows share a code, one of them is returned.
        return await reader.ReadAsync(cancellationToken)
            ? new Application(new ApplicationId(reader.GetInt32(0)), reader.GetString(1))
            : null;
    }
}

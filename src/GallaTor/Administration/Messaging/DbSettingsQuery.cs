/*
 * Finds a database's connection settings by entry name in the "Databases" configuration section,
 * bound as a dictionary. It returns them as IDbSettings, or a failed result with a 404 error when
 * no entry has that name.
 */
using System.Net;
using GallaTor.Data;
using GallaTor.Domain.Primitives;
using GallaTor.Messaging.Abstractions;
using Microsoft.Extensions.Options;

namespace GallaTor.Administration.Messaging;

/// <summary>
/// Requête des paramètres de connexion d'une base de données.
/// </summary>
public sealed record DbSettingsQuery(DBId Id) : IAppCommand<IDbSettings>;

public sealed class DbSettingsQueryHandler(IOptions<Dictionary<string, DbSettings>> databases)
    : IAppCommandHandler<DbSettingsQuery, IDbSettings>
{
    public Task<AppResult<IDbSettings>> HandleAsync(DbSettingsQuery command, CancellationToken cancellationToken)
    {
        // The key is DBId.Value as given: DBId("Lordaren") matches the "Lordaren" entry, the one
        // that LordarenDatabase also reads.
        return Task.FromResult(databases.Value.TryGetValue(command.Id.Value, out var settings)
            ? AppResult.Success<IDbSettings>(settings)
            : AppResult.Failure<IDbSettings>(new Error("Database.NotFound", $"La base de données '{command.Id.Value}' n'est pas référencée.", HttpStatusCode.NotFound)));
    }
}

/*
 * Reads and updates users in SQLite: lookup by login or by id, password check against the stored
 * hash, and a timestamp of the last authentication request. Every read goes through the private
 * GetAsync, which fetches the user, the role ids and the password hash in one query. The public
 * lookups return only the User part. Each call opens and disposes its own connection through
 * LordarenDatabase.
 */
using GallaTor.Domain.Authorization.Entities;
using Microsoft.AspNetCore.Identity;

namespace Lordaren.Auth.Repositories;

public interface IUserRepository
{
    Task<IUser?> GetByLoginAsync(string login, CancellationToken cancellationToken);

    Task<IUser?> GetByIdAsync(UserId id, CancellationToken cancellationToken);

    Task<bool> VerifyPasswordAsync(UserId id, string password, CancellationToken cancellationToken);

    Task UpdateLastAuthRequestAsync(UserId id, CancellationToken cancellationToken);
}

public sealed record User(UserId Id, string Login, string Nom, string Prenom, string Courriel, bool IsAdministrator,
    bool Active, DateTime? LastAuthRequest, IReadOnlyCollection<RoleId> Roles) : IUser;

/// <summary>
/// Utilisateurs enregistrés dans la base SQLite ; les mots de passe y sont hachés par <see cref="PasswordHasher{TUser}"/>.
/// </summary>
public sealed class SqliteUserRepository(LordarenDatabase database) : IUserRepository
{
    /// <summary>
    /// A single static hasher serves every repository instance, although the repository itself is
    /// registered per scope.
    /// </summary>
    private static readonly PasswordHasher<IUser> PasswordHasher = new();

    public async Task<IUser?> GetByLoginAsync(string login, CancellationToken cancellationToken)
        => (await GetAsync("Login", login, cancellationToken))?.User;

    public async Task<IUser?> GetByIdAsync(UserId id, CancellationToken cancellationToken)
        => (await GetAsync("UsrId", id.UsrId, cancellationToken))?.User;

    /// <summary>
    /// The positional pattern matches only a non-null tuple, so an unknown id yields false without
    /// calling the hasher; SuccessRehashNeeded also counts as success, since only Failed is
    /// rejected.
    /// </summary>
    public async Task<bool> VerifyPasswordAsync(UserId id, string password, CancellationToken cancellationToken)
        => await GetAsync("UsrId", id.UsrId, cancellationToken) is (var user, var hash)
           && PasswordHasher.VerifyHashedPassword(user, hash, password) != PasswordVerificationResult.Failed;

    /// <summary>
    /// An id with no row updates zero rows and raises no error.
    /// </summary>
    public async Task UpdateLastAuthRequestAsync(UserId id, CancellationToken cancellationToken)
    {
        await using var connection = await database.OpenAsync(cancellationToken);
        await using var command = connection.CreateCommand();
        command.CommandText = "UPDATE Users SET LastAuthRequest = $now WHERE UsrId = $id";
        // The stored UTC time is later read back by GetAsync, which marks it with
        // DateTimeKind.Utc.
        command.Parameters.AddWithValue("$now", DateTime.UtcNow);
        command.Parameters.AddWithValue("$id", id.UsrId);
        await command.ExecuteNonQueryAsync(cancellationToken);
    }

    /// <summary>
    /// Lit un utilisateur, ses rôles et le haché de son mot de passe en une requête.
    /// </summary>
    private async Task<(User User, string PasswordHash)?> GetAsync(string column, object value, CancellationToken cancellationToken)
    {
        await using var connection = await database.OpenAsync(cancellationToken);
        await using var command = connection.CreateCommand();
        // Only the value is a parameter; the column name goes into the SQL text, and the callers
        // here pass "Login" or "UsrId". The subquery joins the role ids with commas, or gives NULL
        // when the user has none.
        command.CommandText = "SELECT UsrId, Login, Nom, Prenom, Courriel, IsAdministrator, Active, LastAuthRequest, PasswordHash, "
                            + "(SELECT group_concat(RolId) FROM UserRoles r WHERE r.UsrId = u.UsrId) "
                            + $"FROM Users u WHERE {column} = $value";
        command.Parameters.AddWithValue("$value", value);
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        if (!await reader.ReadAsync(cancellationToken))
        {
            // No matching row gives null, which the public methods turn into a null user or false.
            return null;
        }

        // A roles column of "3,7" gives [RoleId(3), RoleId(7)], and NULL gives an empty array.
        var roles = reader.IsDBNull(9) ? [] : reader.GetString(9).Split(',').Select(r => new RoleId(int.Parse(r))).ToArray();
        // Column indexes follow the SELECT order, from 0 (UsrId) to 8 (PasswordHash), with the
        // roles at 9; LastAuthRequest is marked UTC because it was written from DateTime.UtcNow.
        return (new User(new UserId(reader.GetInt32(0)), reader.GetString(1), reader.GetString(2), reader.GetString(3),
            reader.GetString(4), reader.GetBoolean(5), reader.GetBoolean(6),
            reader.IsDBNull(7) ? null : DateTime.SpecifyKind(reader.GetDateTime(7), DateTimeKind.Utc), roles), reader.GetString(8));
    }
}

/*
 * Hosts the real program on its own SQLite file and offers helpers to log in, to attach the
 * resulting token as a bearer header, and to run raw SQL on the same file.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;

namespace Lordaren.Tests;

/// <summary>
/// Le programme réel, sur une base SQLite temporaire.
/// </summary>
public sealed class LordarenFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// A fresh GUID per instance keeps each fixture's database apart.
    /// </summary>
    private readonly string _dbPath = Path.Combine(Path.GetTempPath(), $"lordaren-{Guid.NewGuid():N}.db");

    /// <summary>
    /// Pooling=false lets closed connections release the file, so Dispose can delete it.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder)
        => builder.UseSetting("Databases:Lordaren:ConnectionString", $"Data Source={_dbPath};Pooling=false");

    public static Task<HttpResponseMessage> LoginAsync(HttpClient client, string applicationCode, string login, string password)
        => client.PostAsJsonAsync("/v1/login", new { applicationCode, login, password });

    public async Task<HttpClient> CreateAuthenticatedClientAsync()
    {
        var client = CreateClient();
        var token = await (await LoginAsync(client, "DEMO", "demo", "Demo!2026")).Content.ReadAsStringAsync();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    public object? ExecuteScalar(string sql)
    {
        using var connection = new SqliteConnection($"Data Source={_dbPath};Pooling=false");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        return command.ExecuteScalar();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // The base dispose runs first, so the host is stopped before its file is deleted.
        File.Delete(_dbPath);
    }
}

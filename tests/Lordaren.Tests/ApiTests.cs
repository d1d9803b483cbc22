/*
 * Drives the real program over HTTP through the shared LordarenFactory fixture, so every test in
 * the class works on the same temporary database. Failures go through ReadProblemAsync, which
 * requires a problem+json body before returning its root for error-code checks. Admin routes use a
 * client carrying the token from a real login of the demo account, so those tests depend on login
 * succeeding.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Text.Json;

namespace Lordaren.Tests;

public sealed class ApiTests(LordarenFactory factory) : IClassFixture<LordarenFactory>
{
    /// <summary>
    /// Status and problem media type are asserted before parsing, so a failure with a plain or
    /// empty body fails here rather than inside the JSON parse.
    /// </summary>
    private static async Task<JsonElement> ReadProblemAsync(HttpResponseMessage response, HttpStatusCode status)
    {
        Assert.Equal(status, response.StatusCode);
        Assert.Equal("application/problem+json", response.Content.Headers.ContentType?.MediaType);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    [Fact]
    public async Task Swagger_documents_the_routes_and_an_unknown_route_is_a_problem()
    {
        var client = factory.CreateClient();

        // Each listed path must exist with its verb, and the bearer scheme must be declared so
        // secured routes can carry tokens.
        var document = JsonDocument.Parse(await client.GetStringAsync("/swagger/v1/swagger.json")).RootElement;
        var paths = document.GetProperty("paths");
        Assert.True(paths.GetProperty("/v1/login").TryGetProperty("post", out _));
        foreach (var path in new[] { "/v1/admin/debug/user", "/v1/admin/debug/config", "/v1/admin/db/cnxinfo/{id}" })
        {
            Assert.True(paths.GetProperty(path).TryGetProperty("get", out _), path);
        }
        Assert.Equal("bearer", document.GetProperty("components").GetProperty("securitySchemes").GetProperty("bearerAuth").GetProperty("scheme").GetString());

        // An unmatched route must also answer 404 as a problem document.
        await ReadProblemAsync(await client.GetAsync("/v1/nothing"), HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task Login_gives_a_token_with_the_user_claims_and_records_the_time()
    {
        var response = await LordarenFactory.LoginAsync(factory.CreateClient(), "DEMO", "demo", "Demo!2026");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("text/plain", response.Content.Headers.ContentType?.MediaType);
        // The token is the raw text body. ReadJwtToken only decodes it without checking the
        // signature, so this covers the claims and not their validity.
        var token = new JwtSecurityTokenHandler().ReadJwtToken(await response.Content.ReadAsStringAsync());
        var claims = token.Claims.ToDictionary(c => c.Type, c => c.Value);
        Assert.Equal("1", claims["idapp"]);
        Assert.Equal("demo", claims["login"]);
        Assert.Equal("1", claims["idusr"]);
        Assert.Equal("Demo Utilisateur", claims["nomprenom"]);
        Assert.Equal("demo@lordaren.local", claims["courriel"]);
        Assert.Equal("1", claims["isadmin"]);
        Assert.Equal("1", claims["roles"]);
        // ExecuteScalar returns DBNull for a null column, and "as string" turns that into null, so
        // this passes only once login has written LastAuthRequest.
        Assert.NotNull(factory.ExecuteScalar("SELECT LastAuthRequest FROM Users WHERE Login = 'demo'") as string);
    }

    /// <summary>
    /// The rows trace the order of checks. An unknown application gives 404. A wrong password on
    /// the inactive account gives 401, as an unknown login does, while the right password gives
    /// 403, so inactivity shows only after the password matches. An empty login fails validation
    /// with 400 and the code "Login".
    /// </summary>
    [Theory]
    [InlineData("INCONNUE", "demo", "Demo!2026", HttpStatusCode.NotFound, "Application.NotFound")]
    [InlineData("DEMO", "inconnu", "Demo!2026", HttpStatusCode.Unauthorized, "User.AuthenticationFailed")]
    [InlineData("DEMO", "inactif", "mauvais", HttpStatusCode.Unauthorized, "User.AuthenticationFailed")]
    [InlineData("DEMO", "inactif", "Demo!2026", HttpStatusCode.Forbidden, "User.NotActive")]
    [InlineData("DEMO", "demo", "mauvais", HttpStatusCode.Unauthorized, "User.AuthenticationFailed")]
    [InlineData("DEMO", "", "Demo!2026", HttpStatusCode.BadRequest, "Login")]
    public async Task Login_failures_answer_a_problem_with_the_error(string application, string login, string password, HttpStatusCode status, string code)
    {
        var client = factory.CreateClient();
        // INSERT OR IGNORE keeps this repeatable across theory rows sharing the database. The
        // inactive user copies user 1's hash, so the demo password is also its right password.
        factory.ExecuteScalar("INSERT OR IGNORE INTO Users (UsrId, Login, Nom, Prenom, Courriel, PasswordHash, Active) "
                            + "SELECT 2, 'inactif', 'Inactif', 'Utilisateur', 'inactif@lordaren.local', PasswordHash, 0 FROM Users WHERE UsrId = 1");

        var problem = await ReadProblemAsync(await LordarenFactory.LoginAsync(client, application, login, password), status);

        Assert.Equal(code, problem.GetProperty("errors")[0].GetProperty("code").GetString());
    }

    [Fact]
    public async Task Current_user_is_read_from_the_token()
    {
        var client = await factory.CreateAuthenticatedClientAsync();

        var user = JsonDocument.Parse(await client.GetStringAsync("/v1/admin/debug/user")).RootElement;

        Assert.Equal("1", user.GetProperty("id").GetString());
        Assert.Equal("Demo Utilisateur", user.GetProperty("nomPrenom").GetString());
        Assert.Equal("demo", user.GetProperty("login").GetString());
    }

    [Fact]
    public async Task Current_config_names_the_sources_without_their_values()
    {
        var client = await factory.CreateAuthenticatedClientAsync();

        var body = await client.GetStringAsync("/v1/admin/debug/config");

        var config = JsonDocument.Parse(body).RootElement;
        // WebApplicationFactory runs the host as Development unless told otherwise.
        Assert.Equal("Development", config.GetProperty("environment").GetString());
        Assert.Contains(config.GetProperty("sources").EnumerateArray(), s => s.GetString()!.Contains("appsettings.json"));
        // The whole raw body is searched, so "signing-key" must appear nowhere in it.
        Assert.DoesNotContain("signing-key", body);
    }

    [Fact]
    public async Task Database_settings_are_those_of_the_configuration()
    {
        var client = await factory.CreateAuthenticatedClientAsync();

        var settings = JsonDocument.Parse(await client.GetStringAsync("/v1/admin/db/cnxinfo/Lordaren")).RootElement;

        // Only the prefix is checked, because the factory points the path at a random temporary
        // file.
        Assert.StartsWith("Data Source=", settings.GetProperty("connectionString").GetString());
    }

    [Theory]
    [InlineData("/v1/admin/debug/user", "aucun", HttpStatusCode.Unauthorized)]
    [InlineData("/v1/admin/debug/config", "altéré", HttpStatusCode.Unauthorized)]
    [InlineData("/v1/admin/db/cnxinfo/Inconnue", "valide", HttpStatusCode.NotFound)]
    public async Task Admin_failures_answer_a_problem(string route, string token, HttpStatusCode status)
    {
        // "aucun" sends no token and "altéré" sends a tampered one, and both give 401. "valide"
        // logs in properly, and the unknown database name then gives 404.
        var client = token == "aucun" ? factory.CreateClient() : await factory.CreateAuthenticatedClientAsync();
        if (token == "altéré")
        {
            var header = client.DefaultRequestHeaders.Authorization!;
            // Swaps the last two characters for "xx", so "…AbCd" becomes "…Abxx" and the signature
            // segment no longer verifies.
            client.DefaultRequestHeaders.Authorization = new(header.Scheme, header.Parameter![..^2] + "xx");
        }

        await ReadProblemAsync(await client.GetAsync(route), status);
    }
}

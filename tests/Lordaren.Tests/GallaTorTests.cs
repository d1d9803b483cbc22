/*
 * Exercises the GallaTor web helpers against the services of the real program. Result conversions
 * and the file result run by hand on a DefaultHttpContext whose body is a memory stream, so
 * status, headers and written text can be read back without a server round trip. The authorization
 * test resolves IAuthorizationService from the same container. The exception test builds a derived
 * host whose IAppMessenger throws, so the error reaches the program's own exception handling
 * through the login route.
 */
using System.Net;
using System.Security.Claims;
using System.Text.Json;
using FluentValidation;
using FluentValidation.Results;
using GallaTor.Domain.Primitives;
using GallaTor.Messaging;
using GallaTor.Messaging.Abstractions;
using GallaTor.Security;
using GallaTor.Web.Api;
using GallaTor.Web.Api.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace Lordaren.Tests;

public sealed class GallaTorTests(LordarenFactory factory) : IClassFixture<LordarenFactory>
{
    /// <summary>
    /// Results run on a fresh context, not the one given to the conversions. Its RequestServices
    /// come from the started host, so serialization, problem writing and link generation have their
    /// services.
    /// </summary>
    private async Task<(HttpResponse Response, string Body)> ExecuteAsync(IResult result)
    {
        // Creating a client starts the test host before its services are read.
        factory.CreateClient();
        var context = new DefaultHttpContext { RequestServices = factory.Services };
        context.Request.Method = "GET";
        context.Request.Scheme = "http";
        context.Request.Host = new HostString("localhost");
        context.Request.Path = "/essai";
        context.Response.Body = new MemoryStream();
        await result.ExecuteAsync(context);
        // Writing leaves the stream at its end, and rewinding lets the reader see what was
        // written.
        context.Response.Body.Position = 0;
        return (context.Response, await new StreamReader(context.Response.Body).ReadToEndAsync());
    }

    [Fact]
    public async Task Conversions_on_success_answer_their_status_and_body()
    {
        var context = new DefaultHttpContext();
        AppResult done = AppResult.Success("fait");

        // PUT and POST answer 200 with an empty body even though the success carries "fait", while
        // PATCH writes its value, here the JSON 42.
        var put = await ExecuteAsync(done.ToPutResult(context));
        Assert.Equal((200, ""), (put.Response.StatusCode, put.Body));

        var patch = await ExecuteAsync(AppResult.Success(42).ToPatchResult(context));
        Assert.Equal((200, "42"), (patch.Response.StatusCode, patch.Body));

        var post = await ExecuteAsync(done.ToPostResult(context));
        Assert.Equal((200, ""), (post.Response.StatusCode, post.Body));

        // The Location is built from the route name and values. Version 1 and id Lordaren fill the
        // cnxinfo route and give the URL checked below.
        var created = await ExecuteAsync(AppResult.Success(7).ToCreatedAtRoute(context, "Admin_GetDBCnxInfo", () => new { version = "1", id = "Lordaren" }));
        Assert.Equal(201, created.Response.StatusCode);
        Assert.Equal("http://localhost/v1/admin/db/cnxinfo/Lordaren", created.Response.Headers.Location.ToString());

        var deleted = await ExecuteAsync(done.ToDeleteResult(context));
        Assert.Equal((204, ""), (deleted.Response.StatusCode, deleted.Body));
    }

    [Fact]
    public async Task Conversions_on_failure_answer_a_problem_and_ToProblem_refuses_a_success()
    {
        var context = new DefaultHttpContext();
        // The Error's status drives the response, here Forbidden becoming 403.
        var failure = AppResult.Failure<int>(new Error("Essai.Interdit", "Interdit", HttpStatusCode.Forbidden));

        var (response, body) = await ExecuteAsync(failure.ToGetResult(context));

        Assert.Equal(403, response.StatusCode);
        Assert.Equal("application/problem+json", response.ContentType);
        var problem = JsonDocument.Parse(body).RootElement;
        Assert.False(string.IsNullOrEmpty(problem.GetProperty("traceid").GetString()));
        Assert.Equal("Essai.Interdit", problem.GetProperty("errors")[0].GetProperty("code").GetString());
        // ToProblem accepts only failures, and a success makes it throw.
        Assert.Throws<InvalidOperationException>(() => AppResult.Success(1).ToProblem(context));
    }

    [Fact]
    public async Task File_result_serves_the_file_with_its_headers()
    {
        var path = Path.GetTempFileName();
        await File.WriteAllTextAsync(path, "contenu");
        var lastModified = new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero);
        var file = new AppFileResult
        {
            Path = path,
            ContentType = "text/plain",
            FileDownloadName = "essai.txt",
            LastModified = lastModified,
            EntityTag = new System.Net.Http.Headers.EntityTagHeaderValue("\"v1\"")
        };

        var (response, body) = await ExecuteAsync(file.ToGetFileResult(new DefaultHttpContext()));
        // The file can go once ExecuteAsync returns, since the body is already read into a string.
        File.Delete(path);

        Assert.Equal((200, "contenu"), (response.StatusCode, body));
        Assert.Equal("text/plain", response.ContentType);
        Assert.Contains("essai.txt", response.Headers.ContentDisposition.ToString());
        // Last-Modified uses the RFC 1123 form, which the "R" format produces.
        Assert.Equal(lastModified.ToString("R"), response.Headers.LastModified.ToString());
        Assert.Equal("\"v1\"", response.Headers.ETag.ToString());
    }

    [Theory]
    [InlineData("0", false)]
    [InlineData("1", true)]
    public async Task Resource_requirement_succeeds_only_for_an_administrator(string isAdmin, bool succeeded)
    {
        // A non-empty authentication type makes the identity authenticated, so the isadmin claim
        // alone decides the outcome. The resource is null and the mode is its default.
        var user = new ClaimsPrincipal(new ClaimsIdentity([new Claim("isadmin", isAdmin)], "Bearer"));
        var authorization = factory.Services.GetRequiredService<IAuthorizationService>();

        var result = await authorization.AuthorizeAsync(user, null, new RessourceRequirement("admin", default(PermissionMode)));

        Assert.Equal(succeeded, result.Succeeded);
    }

    private sealed class ThrowingMessenger(Exception exception) : IAppMessenger
    {
        /// <summary>
        /// Throws at the call itself instead of returning a faulted task.
        /// </summary>
        public Task<AppResult<TResponse>> SendAsync<TResponse>(IAppCommand<TResponse> request, CancellationToken cancellationToken = default)
            => throw exception;
    }

    private async Task<(HttpStatusCode Status, string? ContentType, string Body)> LoginThrowingAsync(Exception exception)
    {
        // ConfigureTestServices runs after the program's registrations, so this messenger replaces
        // the real one in the derived host only.
        var client = factory.WithWebHostBuilder(builder => builder.ConfigureTestServices(services =>
            services.AddScoped<IAppMessenger>(_ => new ThrowingMessenger(exception)))).CreateClient();
        var response = await LordarenFactory.LoginAsync(client, "DEMO", "demo", "Demo!2026");
        return (response.StatusCode, response.Content.Headers.ContentType?.MediaType, await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Exceptions_answer_a_problem_without_their_text()
    {
        // An unexpected exception gives 500 with a generic detail and none of its message. A
        // FluentValidation exception gives 400 with one error per failure, here two.
        var (status, contentType, body) = await LoginThrowingAsync(new InvalidOperationException("secret interne"));
        Assert.Equal((HttpStatusCode.InternalServerError, "application/problem+json"), (status, contentType));
        Assert.DoesNotContain("secret interne", body);
        Assert.Contains("Une erreur inattendue", JsonDocument.Parse(body).RootElement.GetProperty("detail").GetString());

        (status, contentType, body) = await LoginThrowingAsync(new ValidationException([new ValidationFailure("Login", "requis"), new ValidationFailure("Password", "requis")]));
        Assert.Equal((HttpStatusCode.BadRequest, "application/problem+json"), (status, contentType));
        Assert.Equal(2, JsonDocument.Parse(body).RootElement.GetProperty("errors").GetArrayLength());
    }
}

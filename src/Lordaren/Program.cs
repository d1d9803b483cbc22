/*
 * Builds the Lordaren web host. It binds the "Jwt" and "Databases" configuration sections and
 * registers the API modules found in Lordaren.dll, API versioning, OpenAPI documentation, request
 * validation and JWT bearer authentication. It also registers the messenger with its command
 * handlers and repositories, and the exception handlers. Once the host is built, it applies the
 * database schema, sets the middleware order and maps the Carter endpoints.
 */
using System.IdentityModel.Tokens.Jwt;
using Asp.Versioning;
using Carter;
using FluentValidation;
using GallaTor.Administration.DTOs;
using GallaTor.Administration.Messaging;
using GallaTor.Authentication.Messaging;
using GallaTor.Data;
using GallaTor.Domain.Authentication.DTOs;
using GallaTor.Messaging;
using GallaTor.Messaging.Abstractions;
using GallaTor.Web.Api.Authentication.Jwt;
using GallaTor.Web.Api.Authorization;
using GallaTor.Web.Api.FluentValidation;
using GallaTor.Web.Api.Middlewares;
using GallaTor.Web.Api.Startup;
using Lordaren.Auth.Repositories;
using Lordaren.Authentication.Handlers;
using Lordaren.Web.Api.Authentication.Jwt;
using Lordaren.Web.Api.Swagger;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using SharpGrip.FluentValidation.AutoValidation.Endpoints.Results;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;

// Configuration
//--------------
services.Configure<JwtSettings>(builder.Configuration.GetSection("Jwt"));
// Each child of "Databases" becomes a dictionary entry keyed by its name; DbSettingsQueryHandler
// and LordarenDatabase read these entries.
services.Configure<Dictionary<string, DbSettings>>(builder.Configuration.GetSection("Databases"));

// Modules d'API, versionning et documentation
//---------------------------------------------
using (var loggerFactory = LoggerFactory.Create(logging => logging.AddConsole()))
{
    // The logger factory exists only for module discovery, which runs before the container is
    // built, and the using block disposes it right after.
    services.RegisterApiModules(loggerFactory, options => options.RequireAuthorization = true, "Lordaren.dll");
}
services.AddApiVersioning(options => options.DefaultApiVersion = new ApiVersion(1))
        .AddApiExplorer(options =>
        {
            // "'v'VVV" turns ApiVersion(1) into the group name "v1", and SubstituteApiVersionInUrl
            // puts the version into route templates in place of the version parameter.
            options.GroupNameFormat = "'v'VVV";
            options.SubstituteApiVersionInUrl = true;
        });
services.AddSwaggerGen();
// These configurators shape the options registered by AddSwaggerGen and run when those options are
// first resolved.
services.AddTransient<IConfigureOptions<SwaggerGenOptions>, LordarenConfigureSwaggerGenOptions>();
services.AddTransient<IConfigureOptions<SwaggerUIOptions>, LordarenConfigureSwaggerUIOptions>();
services.AddHttpContextAccessor();

// Validation
//-----------
services.AddScoped<IValidator<LoginRequest>, LoginRequestValidator>();
// The auto-validation filter resolves this factory to build the response when a request fails
// validation.
services.AddSingleton<IFluentValidationAutoValidationResultFactory, EnhancedAutoValidationResultFactory>();

// Authentification et autorisations
//----------------------------------
services.RegisterJwtServices();
// The settings are read right away because the bearer options below need them; since they come
// from the same section as IOptions<JwtSettings>, tokens are checked against the issuer, audience
// and key that BaseJwtTokenBuilder signs with.
var jwtSettings = builder.Configuration.GetSection("Jwt").Get<JwtSettings>()!;
services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
        .AddJwtBearer(options =>
        {
            // Les claims gardent les types de LordarenClaimTypes.
            options.MapInboundClaims = false;
            options.TokenValidationParameters = new TokenValidationParameters
            {
                ValidIssuer = jwtSettings.Issuer,
                ValidAudience = jwtSettings.Audience,
                IssuerSigningKey = jwtSettings.GetSecurityKey()
            };
        });
services.AddAuthorization();
services.AddSingleton<IAuthorizationHandler, RessourceRequirementAuthorizationHandler>();

// Messagerie et traitements
//--------------------------
services.AddScoped<IAppMessenger, AppMessenger>();
// AppMessenger builds IAppCommandHandler<command type, TResponse> through MakeGenericType, so each
// handler must be registered under exactly that closed type; a command with no registration makes
// GetRequiredService throw.
services.AddScoped<IAppCommandHandler<JwtLoginCommand, JwtSecurityToken>, JwtLoginCommandHandler>();
services.AddScoped<IAppCommandHandler<CurrentUserQuery, CurrentUserResponse>, CurrentUserQueryHandler>();
services.AddScoped<IAppCommandHandler<CurrentConfigQuery, CurrentConfigResponse>, CurrentConfigQueryHandler>();
services.AddScoped<IAppCommandHandler<DbSettingsQuery, IDbSettings>, DbSettingsQueryHandler>();
// A singleton reads the "Lordaren" connection string once, when it is first resolved.
services.AddSingleton<LordarenDatabase>();
services.AddScoped<IUserRepository, SqliteUserRepository>();
services.AddScoped<IApplicationRepository, SqliteApplicationRepository>();

// Traitement des erreurs (journalisation, puis validation, puis toute autre exception)
//-------------------------------------------------------------------------------------
services.AddExceptionHandler<GlobalExceptionLoggingMiddleware>();
// Exception handlers are tried in registration order until one reports the exception handled.
services.AddExceptionHandler<ValidationExceptionHandlingMiddleware>();
services.AddExceptionHandler<GlobalExceptionHandlingMiddleware>();
services.AddProblemDetails();
services.AddTransient<FailedRequestAsProblemMiddleware>();

var app = builder.Build();

// The schema is applied before Run, so the tables exist before the first request; resolving the
// database here also stops startup if "Lordaren" is missing from "Databases", because its
// constructor indexes that entry.
await app.Services.GetRequiredService<LordarenDatabase>().ApplySchemaAsync();

// Placed first so that exceptions thrown by every later middleware and endpoint reach the
// handlers.
app.UseExceptionHandler();
app.UseMiddleware<FailedRequestAsProblemMiddleware>();
app.UseSwagger();
app.UseSwaggerUI();
// Authentication must run before authorization so that the user is set when policies are
// evaluated; both run before the endpoints mapped by MapCarter.
app.UseAuthentication();
app.UseAuthorization();
app.MapCarter();

app.Run();

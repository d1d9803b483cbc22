using Asp.Versioning.ApiExplorer;
using GallaTor.Web.Api.Swagger;

namespace Lordaren.Web.Api.Swagger;

/// <summary>
/// Documentation OpenAPI de Lordaren, avec le schéma de sécurité Bearer.
/// </summary>
public sealed class LordarenConfigureSwaggerGenOptions(IApiVersionDescriptionProvider provider)
    : BaseConfigureSwaggerGenOptions(provider,
        "Lordaren",
        "API d'authentification : délivrance de jetons JWT aux utilisateurs des applications.",
        "Équipe Lordaren",
        "lordaren@lordaren.local",
        true);

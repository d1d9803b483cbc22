using Asp.Versioning.ApiExplorer;
using GallaTor.Web.Api.Swagger;
using Swashbuckle.AspNetCore.SwaggerUI;

namespace Lordaren.Web.Api.Swagger;

/// <summary>
/// UI web de la documentation de Lordaren, les tags repliés au chargement.
/// </summary>
public sealed class LordarenConfigureSwaggerUIOptions(IApiVersionDescriptionProvider provider)
    : BaseConfigureSwaggerUIOptions(provider, DocExpansion.List);

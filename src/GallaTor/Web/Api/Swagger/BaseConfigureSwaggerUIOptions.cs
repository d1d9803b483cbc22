using Asp.Versioning.ApiExplorer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Options;
using Swashbuckle.AspNetCore.SwaggerUI;
using SwaggerHierarchySupport;

namespace GallaTor.Web.Api.Swagger;

/// <summary>
/// Classe de base pour la configuration du générateur d'UI web pour la documentation d'API OpenAPI
/// </summary>
public abstract class BaseConfigureSwaggerUIOptions : IConfigureOptions<SwaggerUIOptions>
{
    private readonly IApiVersionDescriptionProvider _provider;
    private readonly DocExpansion _docExpansion;

    /// <summary>
    /// Constructeur de la classe de base pour la configuration de l'UI web de la documentation pour l'API OpenAPI
    /// </summary>
    /// <param name="provider">Fournisseur de description des versions de l'API</param>
    /// <param name="docExpansion">Mode d'affichage de la documentation à l'initialisation de l'UI</param>
    protected BaseConfigureSwaggerUIOptions(IApiVersionDescriptionProvider provider, DocExpansion docExpansion)
    {
        _provider = provider;
        _docExpansion = docExpansion;
    }

    /// <summary>
    /// Configure l'UI web sur la documentation du endpoint Swagger
    /// </summary>
    /// <param name="options"></param>
    public void Configure(SwaggerUIOptions options)
    {
        // Le i permet d'avoir un lien direct et unique vers chaque vue de la doc
        options.EnableDeepLinking();
        // Cette ligne permet de voir l'operation id de chaque endpoint
        options.DisplayOperationId();
        // Affiche le temps de réponse de l'API après chaque requête
        options.DisplayRequestDuration();
        // Détermine si on affiche seulement les tags ou les tags et les reqûette lors du load de l'interface
        options.DocExpansion(_docExpansion);
        // Ajoute le champ de recherche pour les tags
        options.EnableFilter();
        // Permet d'afficher le bouton 'Try it out' tout de suite
        options.EnableTryItOutByDefault();
        // CONFIGURE la hierarchy
        options.AddHierarchySupport();

        // One UI entry per API version, labelled with the group name in upper case, e.g. "v1"
        // shows as "V1".
        foreach (var description in _provider.ApiVersionDescriptions)
        {
            // This path must match the route the generator serves documents from, with the group
            // name used by the generator configuration.
            var url = $"/swagger/{description.GroupName}/swagger.json";
            options.SwaggerEndpoint(url, description.GroupName.ToUpperInvariant());
        }
    }
}

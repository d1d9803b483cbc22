using Asp.Versioning.ApiExplorer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Text;

namespace GallaTor.Web.Api.Swagger;
/// <summary>
/// Classe de base de configuration pour les génération de la documentation d'API au format OpenAPI
/// </summary>
public abstract class BaseConfigureSwaggerGenOptions : IConfigureOptions<SwaggerGenOptions>
{
    private readonly IApiVersionDescriptionProvider _provider;
    private readonly string _titre;
    private readonly string _description;
    private readonly string _nomContact;
    private readonly string _mailContact;
    private readonly bool _withJwtTokenSupport;

    /// <summary>
    /// Constructeur de la classe de base pour la configuration de la géneration de la doucmentation d'API
    /// </summary>
    /// <param name="provider">Fournisseur de description des versions de l'API</param>
    /// <param name="titre">Titre à affiche dans la documentation</param>
    /// <param name="description">Description à afficher dans la documentation</param>
    /// <param name="nomContact">Nom du contact en cas d'interrogation à l'API</param>
    /// <param name="mailContact">E-mail du contact en cas d'interrogation à l'API</param>
    /// <param name="withJwtTokenSupport">Booléen indiquant si le schéma de sécurité Bearer Token est activé</param>
    protected BaseConfigureSwaggerGenOptions(IApiVersionDescriptionProvider provider,
        string titre,
        string description,
        string nomContact,
        string mailContact,
        bool withJwtTokenSupport)
    {
        _provider = provider;
        _titre = titre;
        _description = description;
        _nomContact = nomContact;
        _mailContact = mailContact;
        _withJwtTokenSupport = withJwtTokenSupport;
    }

    /// <summary>
    /// Configure l'API de documentation OpenAPI.
    /// </summary>
    /// <param name="options"></param>
    public void Configure(SwaggerGenOptions options)
    {
        // The security scheme is registered once for all documents, before the per-version loop,
        // so every generated version shows the same bearer requirement.
        if (_withJwtTokenSupport) AddJwtTokenSupport(options);
        foreach (ApiVersionDescription description in _provider.ApiVersionDescriptions)
        {
            // Each API version gets its own document keyed by group name; the UI configuration
            // builds its endpoint URLs from the same group names, so both must stay in step.
            options.SwaggerDoc(description.GroupName, CreateInfoForApiVersion(description));
        }
    }

    private static void AddJwtTokenSupport(SwaggerGenOptions options)
    {
        // The id "bearerAuth" must match the reference id below, otherwise the requirement points
        // at no defined scheme.
        options.AddSecurityDefinition("bearerAuth", new OpenApiSecurityScheme
        {
            Type = SecuritySchemeType.Http,
            Scheme = "bearer",
            BearerFormat = "JWT",
            Description = "JWT Authorization header using the Bearer scheme."
        });
        // An empty scope list is what a bearer scheme takes; the requirement applies to every
        // operation of the document.
        options.AddSecurityRequirement(new OpenApiSecurityRequirement
         {
                    {
                        new OpenApiSecurityScheme
                        {
                            Reference = new OpenApiReference
                            {
                                Type = ReferenceType.SecurityScheme,
                                Id = "bearerAuth"
                            }
                        },
                        Array.Empty<string>()
                    }
        });
    }

    private OpenApiInfo CreateInfoForApiVersion(ApiVersionDescription description)
    {
        // The builder starts from the shared description and collects the deprecation and
        // retirement notes, which are written into the info only at the end.
        StringBuilder stringBuilder = new StringBuilder(_description);

        // create the information for the express purpose of API discovery
        var info = new OpenApiInfo
        {
            Title = _titre,
            Version = description.ApiVersion.ToString(),
            Contact = new OpenApiContact
            {
                Name = _nomContact,
                Email = _mailContact,
            },
        };

        // deprecation can be customized
        if (description.IsDeprecated) stringBuilder.Append(" Cette version d'API a été dépréciée.");

        // obsolescence follows RFC 7231 and notes the related resources
        var policy = description.SunsetPolicy;
        if (policy is not null)
        {
            // Only the date part is shown, in the server's short date format, so the time and
            // offset of the retirement are dropped.
            if (policy.Date is DateTimeOffset when)
            {
                stringBuilder.Append(" Cette API va être retirée le ").Append(when.Date.ToShortDateString()).Append('.');
            }

            // A line break separates the description from the links; it is added even when no link
            // turns out to be HTML.
            if (policy.HasLinks)
            {
                stringBuilder.AppendLine();

                for (var i = 0; i < policy.Links.Count; i++)
                {
                    var (_, type, _, title, linkTarget) = policy.Links[i];
                    // Only links of type "text/html" are listed, each on its own line, prefixed
                    // with its title when one is given.
                    if (type.Equals("text/html"))
                    {
                        stringBuilder.AppendLine();

                        if (title.HasValue)
                        {
                            stringBuilder.Append(title.Value).Append(": ");
                        }

                        stringBuilder.Append(linkTarget.OriginalString);
                    }
                }
            }
        }

        info.Description = stringBuilder.ToString();

        return info;
    }
}

namespace GallaTor.Web.Api.Startup;
/// <summary>
/// Options utilisées à la configuration des modules d'APIs
/// </summary>
public sealed class ApiModuleOptions
{
    /// <summary>
    /// Constructeur par défaut (valeurs par défaut)
    /// </summary>
    internal ApiModuleOptions()
    {
        // An empty base path puts the module's routes at the application root.
        BasePath = string.Empty;
        EnableOpenApi = true;
        EnableFluentAutoValidation = true;
        EnableApiVersionning = true;
        DefaultApiVersion = 1;
        RequireAuthorization = false;
    }

    /// <summary>
    /// Copy constructor: the factory hands out a fresh copy each time so a module changing its
    /// options cannot alter the shared defaults or another module's options.
    /// </summary>
    internal ApiModuleOptions(ApiModuleOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        BasePath = options.BasePath;
        EnableOpenApi = options.EnableOpenApi;
        EnableFluentAutoValidation = options.EnableFluentAutoValidation;
        EnableApiVersionning = options.EnableApiVersionning;
        DefaultApiVersion = options.DefaultApiVersion;
        RequireAuthorization = options.RequireAuthorization;
    }

    /// <summary>
    /// Segment de route pour le groupe des routes exposées par un module d'API
    /// </summary>
    public string BasePath { get; set; }

    /// <summary>
    /// Booléen indiquant si la documentation OpenAPI doit être exposée par le module d'APIs
    /// </summary>
    public bool EnableOpenApi { get; set; }

    /// <summary>
    /// Booléen indiquant si la validation automatique des requêtes par FluentValidation doit être activée pour les Endpoints
    /// </summary>
    public bool EnableFluentAutoValidation { get; set; }

    /// <summary>
    /// Booléen indiquant si le versionning de l'API doit être prise en compte pour l'exposer les différentes versions d'API
    /// </summary>
    public bool EnableApiVersionning { get; set; }

    /// <summary>
    /// La version par défaut à utiliser pour les APIs exploitant le versionning.
    /// </summary>
    public int DefaultApiVersion { get; set; }

    /// <summary>
    /// Booléen indiquant si l'exploitation des différents endpoints requiert une autorisation ou non
    /// </summary>
    public bool RequireAuthorization { get; set; }
}

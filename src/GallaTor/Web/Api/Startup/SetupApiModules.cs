/*
 * Registers API modules at startup. The caller's delegate is applied to the default options, which
 * are stored as a singleton factory. Assemblies returned by GetSameDirectoryAssemblies for the
 * name filters are then scanned for BaseApiModule types, and each one is instantiated so it can
 * register its services. The assemblies that yielded modules are passed to Carter. If no assembly
 * matches, the method returns before Carter is registered.
 */
using Carter;
using GallaTor.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using System.Reflection;

namespace GallaTor.Web.Api.Startup;

/// <summary>
/// Méthodes d'extensrion de <see cref="IServiceCollection"/>.
/// </summary>
public static class SetupApiModules
{
    /// <summary>
    /// Enregistre les modules d'APIs dans Carter.
    /// </summary> 
    public static IServiceCollection RegisterApiModules(
        this IServiceCollection services,
        ILoggerFactory loggerFactory,
        params string[] assemblyNameFilters)
    {
        // The empty delegate leaves every option at its constructor default, for example
        // DefaultApiVersion 1 and RequireAuthorization false.
        return RegisterApiModules(services, loggerFactory, options => { }, assemblyNameFilters);
    }

    /// <summary>
    /// Enregistre les modules d'APIs dans Carter.
    /// </summary> 
    public static IServiceCollection RegisterApiModules(
        this IServiceCollection services,
        ILoggerFactory loggerFactory,
        Action<ApiModuleOptions> options,
        params string[] assemblyNameFilters)
    {
        if (assemblyNameFilters.Length is 0)
        {
            // With no filters, the single pattern "*.*" is used, so the search never runs with an
            // empty filter list.
            assemblyNameFilters = [.. assemblyNameFilters, "*.*"];
        }

        ILogger logger = loggerFactory.CreateLogger("RegisterApiModules");

        logger.LogInformation("API Modules => Load Defaut ApiModuleOptions in Dependency Injection");

        var defaultOptions = new ApiModuleOptions();
        // The caller's delegate mutates the defaults once, here. The factory later hands out
        // copies of this instance.
        options(defaultOptions);
        // This is registered before the scan, so the options factory exists even when no assembly
        // or module is found.
        services.AddSingleton<IApiModuleOptionsFactory>(new DefaultApiModuleOptionsFactory(defaultOptions));

        logger.LogInformation("API Modules => Recherche des modules dans les assembly nommés '{assemblyNameFilter}'",
                              string.Join(",", assemblyNameFilters));

        IEnumerable<Assembly> assemblys = Assembly.GetCallingAssembly().GetSameDirectoryAssemblies(assemblyNameFilters);
        logger.LogDebug("API Modules => {Count} assembly trouvés", assemblys.Count());
        if (!assemblys.Any())
        {
            return services;
        }

        HashSet<Assembly> carterAssemblies = [];
        int nbModules = 0;
        foreach (Assembly assembly in assemblys)
        {
            string assemblyName = assembly.GetCompactName(true);
            logger.LogDebug("API Modules => Recherche de modules d'API au niveau de l'assembly '{Name}'",
                            assemblyName);
            // Discovery can return BaseApiModule itself, which is skipped below.
            IEnumerable<Type> apiModuleTypes = assembly.DiscoverClasses<BaseApiModule>();
            foreach (Type apiModuleType in apiModuleTypes)
            {
                if (!apiModuleType.Equals(typeof(BaseApiModule)))
                {
                    logger.LogTrace("API Modules => Enregistrement du module d'API '{Module}'",
                        apiModuleType.Name);
                    // Each module is created once, only to register its services, and the instance
                    // is not kept.
                    BaseApiModule instance = (BaseApiModule)apiModuleType.CreateInstance();
                    instance.RegisterModule(services);
                    nbModules++;
                }
            }

            // The assembly joins Carter's catalog when discovery returned any type, so the logged
            // count can include BaseApiModule itself.
            if (apiModuleTypes.Any())
            {
                carterAssemblies.Add(assembly);

                logger.LogDebug("API Modules => {Count} modules d'API chargés au niveau de l'assembly '{Name}'",
                                apiModuleTypes.Count(), assemblyName);
            }
        }

        // When no assembly yielded types, AddCarter is skipped and Carter's services are absent
        // from the container.
        if (carterAssemblies.Count == 0)
        {
            logger.LogWarning("API Modules => Aucun module d'API n'a été trouvé.");
        }
        else
        {
            logger.LogInformation("API Modules => {nbModules} modules d'API ont été chargés.", nbModules);
            logger.LogInformation("API Modules => Enregistrement des {Count} assembly pour Carter", carterAssemblies.Count);

            services.AddCarter(new DependencyContextAssemblyCatalog([.. carterAssemblies]));
        }

        return services;
    }
}

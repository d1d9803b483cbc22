/*
 * Registers the JWT builder factory as a singleton. JwtSettings is read from the options system
 * once, when the factory is first resolved, so later changes to those options are not picked up.
 */
using GallaTor.Web.Api.Authentication.Jwt;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Lordaren.Web.Api.Authentication.Jwt;

public static class SetupJwtAuthentification
{
    public static IServiceCollection RegisterJwtServices(this IServiceCollection services)
    {
        // Jwt Services
        //-------------
        services.AddSingleton<IJwtBuilderFactory>(sp => new LordarenJwtBuilderFactory(sp.GetRequiredService<IOptions<JwtSettings>>().Value));

        return services;
    }

}

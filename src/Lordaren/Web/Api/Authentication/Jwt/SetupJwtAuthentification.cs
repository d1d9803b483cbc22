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
        var jwtSettings = services.BuildServiceProvider().GetRequiredService<IOptions<JwtSettings>>().Value;
        var factory = new LordarenJwtBuilderFactory(jwtSettings);

        services.AddSingleton<IJwtBuilderFactory>(factory);

        return services;
    }

}

/*
 * Each Create returns a fresh copy of the registered defaults, so a caller's edits never alter the
 * shared instance.
 */
namespace GallaTor.Web.Api.Startup;
internal sealed class DefaultApiModuleOptionsFactory : IApiModuleOptionsFactory
{
    private readonly ApiModuleOptions _options;

    public DefaultApiModuleOptionsFactory(ApiModuleOptions options)
    {
        _options = options;
    }

    public ApiModuleOptions Create()
    {
        return new ApiModuleOptions(_options);
    }
}

/*
 * Contract for producing ApiModuleOptions when API modules are configured.
 */
namespace GallaTor.Web.Api.Startup;
internal interface IApiModuleOptionsFactory
{
    ApiModuleOptions Create();
}

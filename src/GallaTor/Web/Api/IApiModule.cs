namespace GallaTor.Web.Api;

/// <summary>
/// Module d'API découvert et enregistré au démarrage (voir SetupApiModules).
/// </summary>
public interface IApiModule
{
}

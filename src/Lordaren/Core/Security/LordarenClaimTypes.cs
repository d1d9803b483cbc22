namespace Lordaren.Core.Security;

/// <summary>
/// Type de claim d'un jeton Lordaren.
/// </summary>
/// <param name="CId">Type du claim dans le jeton</param>
public sealed record LordarenClaimType(string CId);

/// <summary>
/// Types des claims des jetons délivrés par Lordaren.
/// </summary>
public static class LordarenClaimTypes
{
    public static readonly LordarenClaimType IdApplication = new("idapp");
    public static readonly LordarenClaimType Login = new("login");
    public static readonly LordarenClaimType IdUser = new("idusr");
    public static readonly LordarenClaimType NomPrenom = new("nomprenom");
    public static readonly LordarenClaimType Courriel = new("courriel");
    public static readonly LordarenClaimType IsAdmin = new("isadmin");
    public static readonly LordarenClaimType Roles = new("roles");
}

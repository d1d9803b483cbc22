namespace GallaTor.Security;

/// <summary>
/// Droit nécessaire sur une ressource (voir RessourceRequirement).
/// </summary>
public enum PermissionMode
{
}

namespace GallaTor.Administration.DTOs;

/// <summary>
/// Utilisateur authentifié, tel que ses claims le décrivent.
/// </summary>
public sealed record CurrentUserResponse(string? Id, string? NomPrenom, string? Login);

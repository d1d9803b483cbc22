using GallaTor.Administration.DTOs;
using GallaTor.Domain.Primitives;
using GallaTor.Messaging.Abstractions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace GallaTor.Administration.Messaging;

/// <summary>
/// Requête de la configuration utilisée.
/// </summary>
public sealed record CurrentConfigQuery() : IAppCommand<CurrentConfigResponse>;

public sealed class CurrentConfigQueryHandler(IConfiguration configuration, IHostEnvironment environment)
    : IAppCommandHandler<CurrentConfigQuery, CurrentConfigResponse>
{
    public Task<AppResult<CurrentConfigResponse>> HandleAsync(CurrentConfigQuery command, CancellationToken cancellationToken)
    {
        // Seule la description de chaque source est renvoyée, jamais ses valeurs (clé de signature, ...).
        var sources = ((IConfigurationRoot)configuration).Providers.Select(p => p.ToString()!).ToList();
        return Task.FromResult(AppResult.Success(new CurrentConfigResponse(environment.EnvironmentName, sources)));
    }
}

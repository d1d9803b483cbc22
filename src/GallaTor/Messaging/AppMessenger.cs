using GallaTor.Domain.Primitives;
using GallaTor.Messaging.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace GallaTor.Messaging;

/// <summary>
/// Transmet une commande au traitement enregistré pour son type.
/// </summary>
public interface IAppMessenger
{
    Task<AppResult<TResponse>> SendAsync<TResponse>(IAppCommand<TResponse> request, CancellationToken cancellationToken = default);
}

/// <summary>
/// Implémentation de <see cref="IAppMessenger"/> qui résout le traitement dans l'injection de dépendances.
/// </summary>
/// <param name="serviceProvider">Fournisseur de services de la requête</param>
public sealed class AppMessenger(IServiceProvider serviceProvider) : IAppMessenger
{
    public Task<AppResult<TResponse>> SendAsync<TResponse>(IAppCommand<TResponse> request, CancellationToken cancellationToken = default)
    {
        var handlerType = typeof(IAppCommandHandler<,>).MakeGenericType(request.GetType(), typeof(TResponse));
        var handler = serviceProvider.GetRequiredService(handlerType);
        return (Task<AppResult<TResponse>>)handlerType.GetMethod(nameof(IAppCommandHandler<IAppCommand<TResponse>, TResponse>.HandleAsync))!
                                                      .Invoke(handler, [request, cancellationToken])!;
    }
}

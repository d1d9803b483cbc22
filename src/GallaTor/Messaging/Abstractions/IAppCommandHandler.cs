using GallaTor.Domain.Primitives;

namespace GallaTor.Messaging.Abstractions;

/// <summary>
/// Traitement d'une commande de type <typeparamref name="TCommand"/>.
/// </summary>
public interface IAppCommandHandler<TCommand, TResponse> where TCommand : IAppCommand<TResponse>
{
    Task<AppResult<TResponse>> HandleAsync(TCommand command, CancellationToken cancellationToken);
}

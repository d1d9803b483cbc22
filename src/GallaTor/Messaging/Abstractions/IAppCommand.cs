namespace GallaTor.Messaging.Abstractions;

/// <summary>
/// Commande (ou requête) dont le traitement produit un <typeparamref name="TResponse"/>.
/// </summary>
public interface IAppCommand<TResponse>
{
}

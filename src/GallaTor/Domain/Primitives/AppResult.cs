namespace GallaTor.Domain.Primitives;

/// <summary>
/// Résultat d'un traitement : un succès, ou un échec portant son erreur.
/// </summary>
public interface IAppResult
{
    bool IsSuccess { get; }

    Error? AppError { get; }
}

/// <summary>
/// Résultat d'un traitement sans valeur.
/// </summary>
public class AppResult : IAppResult
{
    protected AppResult(Error? error)
    {
        AppError = error;
    }

    public bool IsSuccess => AppError is null;

    public bool IsFailure => !IsSuccess;

    public Error? AppError { get; }

    public static AppResult<T> Success<T>(T value) => new(value, null);

    public static AppResult<T> Failure<T>(Error error) => new(default!, error);
}

/// <summary>
/// Résultat d'un traitement portant une valeur en cas de succès.
/// </summary>
public sealed class AppResult<T> : AppResult
{
    internal AppResult(T value, Error? error) : base(error)
    {
        Value = value;
    }

    public T Value { get; }
}

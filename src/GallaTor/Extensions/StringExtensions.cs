using System.Globalization;

namespace GallaTor.Extensions;

/// <summary>
/// Méthodes d'extension de <see cref="string"/>.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Met en majuscule la première lettre de chaque mot ("admin" donne "Admin").
    /// </summary>
    public static string ToTitleCase(this string value) => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value);
}

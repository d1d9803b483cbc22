/*
 * Lets a LinkHeaderValue be unpacked with positional deconstruction, as in var (rel, type, media,
 * title, target) = link; the order of the out parameters fixes the order of the tuple.
 */
using Asp.Versioning;
using Microsoft.Extensions.Primitives;

namespace GallaTor.Web.Api.Swagger;

/// <summary>
/// Déconstruction d'un <see cref="LinkHeaderValue"/> de politique d'obsolescence.
/// </summary>
internal static class LinkHeaderValueExtensions
{
    public static void Deconstruct(this LinkHeaderValue link, out StringSegment relationType, out StringSegment type,
        out StringSegment media, out StringSegment title, out Uri linkTarget)
    {
        relationType = link.RelationType;
        type = link.Type;
        media = link.Media;
        title = link.Title;
        linkTarget = link.LinkTarget;
    }
}

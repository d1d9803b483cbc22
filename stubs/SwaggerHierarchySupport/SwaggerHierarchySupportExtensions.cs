// Stand-in for the SwaggerHierarchySupport package, which no registry here serves. The real package is a
// Swagger UI front-end plugin that nests tags written "Module:Group"; this stand-in leaves the options as they
// are, so the UI shows those tags flat.
using Swashbuckle.AspNetCore.SwaggerUI;

namespace SwaggerHierarchySupport;

public static class SwaggerHierarchySupportExtensions
{
    public static SwaggerUIOptions AddHierarchySupport(this SwaggerUIOptions options) => options;
}

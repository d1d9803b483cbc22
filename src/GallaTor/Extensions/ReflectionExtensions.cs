using System.Reflection;
using System.Runtime.Loader;

namespace GallaTor.Extensions;

/// <summary>
/// Méthodes d'extension pour la découverte des assemblies et des types.
/// </summary>
public static class ReflectionExtensions
{
    /// <summary>
    /// Assemblies .NET du répertoire de <paramref name="assembly"/> dont le nom de fichier correspond à l'un des filtres
    /// (ex. "*.*", "Lordaren.dll") ; les fichiers qui ne sont pas des assemblies sont ignorés.
    /// </summary>
    public static IEnumerable<Assembly> GetSameDirectoryAssemblies(this Assembly assembly, params string[] filters)
    {
        var directory = Path.GetDirectoryName(assembly.Location)!;
        foreach (var file in filters.SelectMany(filter => Directory.EnumerateFiles(directory, filter)).Distinct())
        {
            AssemblyName name;
            try
            {
                name = AssemblyName.GetAssemblyName(file);
            }
            catch (BadImageFormatException)
            {
                continue;
            }

            yield return AssemblyLoadContext.Default.Assemblies.FirstOrDefault(a => a.FullName == name.FullName)
                         ?? AssemblyLoadContext.Default.LoadFromAssemblyPath(file);
        }
    }

    /// <summary>
    /// Nom court de l'assembly, suivi de sa version si <paramref name="withVersion"/>.
    /// </summary>
    public static string GetCompactName(this Assembly assembly, bool withVersion)
    {
        var name = assembly.GetName();
        return withVersion ? $"{name.Name} ({name.Version})" : name.Name!;
    }

    /// <summary>
    /// Classes concrètes de l'assembly assignables à <typeparamref name="T"/>.
    /// </summary>
    public static IEnumerable<Type> DiscoverClasses<T>(this Assembly assembly)
        => assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));

    /// <summary>
    /// Crée une instance du type par son constructeur sans paramètre.
    /// </summary>
    public static object CreateInstance(this Type type) => Activator.CreateInstance(type)!;
}

namespace GallaTor.Mapping;

/// <summary>
/// Exception levée lorsqu'aucune correspondance n'est définie entre deux types.
/// </summary>
public class MissingMappingException(string message) : Exception(message);

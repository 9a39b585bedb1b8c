/// <summary>
/// A node that shows one element of a device's resource file (a resource sub-UID).
/// </summary>
public interface ResourceFileNode : ConfigurationNode3
{
    /// <summary>
    /// The resource file's XML of the element the node shows.
    /// </summary>
    string ResourceXml { get; }
}

using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// A node built from a device's resource file (a resource menu, UID, axis): a configuration node that
/// knows which resource menu it shows and which block it belongs to.
/// </summary>
public interface ConfigurationNode3 : IConfigurationNode
{
    /// <summary>
    /// The kind of resource menu the node shows.
    /// </summary>
    ResourceMenuType ResourceMenuType { get; }

    /// <summary>
    /// The block the node belongs to.
    /// </summary>
    BlockInfo BlockInformation { get; }
}

using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// A node holding the device's blocks, read through the topology element (workspace) it belongs to.
/// </summary>
public interface IBlockSetHolder
{
    /// <summary>
    /// The topology element whose configuration the set is read from.
    /// </summary>
    ITopologyElementNode TopologyElementNode { get; }
}

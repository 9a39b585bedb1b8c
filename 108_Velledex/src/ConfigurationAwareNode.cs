using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// A node that is not bound to a configuration item itself but reaches the configuration through its view
/// (configuration manager and access control node) within a workspace.
/// </summary>
public interface ConfigurationAwareNode
{
    /// <summary>
    /// The view whose configuration manager and access control node this node uses.
    /// </summary>
    IViewNode View { get; }

    /// <summary>
    /// The workspace the node's items are read from.
    /// </summary>
    WorkspaceHandle WorkspaceHandle { get; }
}

using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Configuration.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// This interface is a common interface for all configuration tree nodes.  It defines how a node interacts and retreives configuration items pending before being
    /// committed to the configuration service.  Typically an application would use a single context AccessControlContext to retreive a singleon 
    /// ConfigurationReferenceTree root node.  From this point the application will use the AccessControlContext to maintain the current context of the pending edits.
    /// </summary>
    public interface IConfigurationNode : INode
    {
        /// <summary>
        /// The configuration manager that pending items for this node are read from before they are
        /// committed to the configuration service.
        /// </summary>
        IConfigurationManager ConfigurationManager { get; }
        /// <summary>
        /// The access control node that owns the edit mode and lock state shared by the nodes of
        /// one context.
        /// </summary>
        IAccessControlNode AccessControlNode { get; }
        /// <summary>
        /// Identifies the workspace whose pending changes this node presents.
        /// </summary>
        WorkspaceHandle WorkspaceHandle { get; }
    }
}

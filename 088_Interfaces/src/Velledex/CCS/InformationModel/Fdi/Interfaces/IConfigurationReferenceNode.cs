using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// This interface is a common interface for all configuration tree nodes.  It defines how a node interacts and retreives configuration items pending before being
    /// committed to the configuration service.  Typically an application would use a single context AccessControlContext to retreive a singleon 
    /// ConfigurationReferenceTree root node.  From this point the application will use the AccessControlContext to maintain the current context of the pending edits.
    /// </summary>
    public interface IConfigurationReferenceNode : IConfigurationNode
    {
        /// <summary>
        /// The configuration reference of the item this node presents; it is read together with the
        /// inherited workspace handle to locate the pending item.
        /// </summary>
        Reference ConfigurationReference { get; }
    }
}

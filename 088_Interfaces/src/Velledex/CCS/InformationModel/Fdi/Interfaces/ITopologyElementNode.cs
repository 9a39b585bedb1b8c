using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// This interface gets exposed for all Instrument Management System nodes that provide Topology Elements.  It provides the ability to 
    /// access the data for this element as well as it provides access to the fully resolved I&amp;M ViewNode element.
    /// </summary>
    public interface ITopologyElementNode : INode
    {
        /// <summary>
        /// The workspace whose pending edits this topology element is presented within.
        /// </summary>
        WorkspaceHandle WorkspaceHandle { get; }
        /// <summary>
        /// The fully resolved view node for this element, giving access to its configuration
        /// manager and access control node.
        /// </summary>
        IViewNode View { get; }
        /// <summary>
        /// Identifies this element in the topology.
        /// </summary>
        ReferenceIdentifier Identifier { get; }
    }
}

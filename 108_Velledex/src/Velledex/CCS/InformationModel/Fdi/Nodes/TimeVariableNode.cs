/*
 * Derives a separately named type from VariableNode that declares no members beyond its
 * constructor.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class TimeVariableNode : VariableNode
    {
        /// <summary>
        /// Forwards the four dependencies unchanged to the VariableNode constructor.
        /// </summary>
        public TimeVariableNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

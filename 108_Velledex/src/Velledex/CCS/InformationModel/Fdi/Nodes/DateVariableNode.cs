/*
 * Defines a variable node that adds no members; its behaviour comes entirely from VariableNode.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// DateVariableNode
    /// </summary>
    public class DateVariableNode : VariableNode
    {
        /// <summary>
        /// Forwards all four arguments unchanged and in order to the base constructor, with no
        /// checks or extra setup.
        /// </summary>
        public DateVariableNode(NodeData nodeData,
            INodeBuilder nodeBuilder,
            IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

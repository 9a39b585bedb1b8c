using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// Node Class for Arithmetic Variable Object.
    /// </summary>
    public class ArithmeticVariableNode : VariableNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArithmeticVariableNode"/> class.
        /// </summary>
        /// <param name="nodeData">Node Data.</param>
        /// <param name="nodeBuilder">Node Builder.</param>
        /// <param name="referenceProviderManager">Reference provider.</param>
        /// <param name="attributeProviderManager">Attribute provider.</param>
        public ArithmeticVariableNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

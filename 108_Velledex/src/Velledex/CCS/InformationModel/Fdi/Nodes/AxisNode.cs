using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// Implement handler for Axis nodes
    /// </summary>
    public class AxisNode : ConfigurationNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisNode"/> class.
        /// </summary>
        /// <param name="nodeData">Node Data.</param>
        /// <param name="nodeBuilder">Node Builder.</param>
        /// <param name="referenceProviderManager">Reference provider.</param>
        /// <param name="attributeProviderManager">Attribute provider.</param>
        public AxisNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

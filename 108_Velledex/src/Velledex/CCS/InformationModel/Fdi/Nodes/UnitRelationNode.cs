/*
 * Derives a separately named type from ConfigurationNode that adds no members beyond its
 * constructor.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class UnitRelationNode : ConfigurationNode
    {
        /// <summary>
        /// Forwards the node data, builder and both provider managers unchanged to the
        /// ConfigurationNode constructor.
        /// </summary>
        public UnitRelationNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

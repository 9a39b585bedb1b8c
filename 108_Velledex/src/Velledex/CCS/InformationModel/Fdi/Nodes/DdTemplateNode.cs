/*
 * Defines a configuration node that adds no members; its behaviour comes entirely from
 * ConfigurationNode.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// DdTemplateNode
    /// </summary>
    public class DdTemplateNode : ConfigurationNode
    {
        /// <summary>
        /// Passes the node data, builder and both provider managers straight to the base
        /// constructor without checking them.
        /// </summary>
        public DdTemplateNode(NodeData nodeData,
            INodeBuilder nodeBuilder,
            IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

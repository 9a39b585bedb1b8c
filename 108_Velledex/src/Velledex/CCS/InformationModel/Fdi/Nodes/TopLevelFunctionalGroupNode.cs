/*
 * Derives a distinct type from ConfigurationNode that inherits all its behaviour and adds only a
 * constructor.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class TopLevelFunctionalGroupNode : ConfigurationNode
    {
        /// <summary>
        /// Passes the node data, builder and both provider managers straight to ConfigurationNode.
        /// </summary>
        public TopLevelFunctionalGroupNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base (nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

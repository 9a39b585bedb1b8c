/*
 * Holds a node's resource description text, read once from its node data after the base class is
 * built from the same data and managers, and exposed read-only.
 */
using System;

using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class ResourceSubUidNode : BaseResourceUidNode, global::ResourceFileNode, ConfigurationNode3, IConfigurationNode, INode
    {
        private string resourceXml;

        /// <summary>
        /// Set only in the constructor through the private setter, so it keeps the value read at
        /// construction.
        /// </summary>
        public string ResourceXml
        {
            get { return resourceXml; }
            private set { resourceXml = value; }
        }

        /// <summary>
        /// The resource description must be present under "ResourceXmlKey". Without it construction
        /// throws ArgumentException, and a non-string value fails at the cast.
        /// </summary>
        public ResourceSubUidNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager,
              IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // This check runs after the base constructor has already used the node data.
            if (!nodeData.Data.ContainsKey("ResourceXmlKey") )
            {
                throw new ArgumentException("ResourceXmlKey not found in Node Data","nodeData");
            }
            ResourceXml = (string)nodeData.Data["ResourceXmlKey"];
        }

    }
}

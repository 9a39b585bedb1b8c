/*
 * Node for a configured block that reads two required entries from its node data when it is built.
 * The block reference is read from the "ConfigurationReference" key, and the owning view is read
 * from "ViewNodeKey". A missing key throws ArgumentException. Identifier has no value of its own:
 * it is read from the stored block reference.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class BlockNode : ConfigurationNode, IBlockNode, ITopologyElementNode
    {
        public IViewNode View { get; private set; }
        
        public BlockReference BlockReference { get; private set; }

        public BlockNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // The key is "ConfigurationReference" even though the stored value is a
            // BlockReference; code that builds node data must use this key.
            if (!nodeData.Data.ContainsKey("ConfigurationReference"))
                throw new ArgumentException(string.Format("BlockReference not found in Node Data"), nameof(nodeData));

            BlockReference = (BlockReference)nodeData.Data["ConfigurationReference"];

            if (!nodeData.Data.ContainsKey("ViewNodeKey"))
                throw new ArgumentException($"ViewNode not found in Node Data", nameof(nodeData));

            View = (IViewNode)nodeData.Data["ViewNodeKey"];
        }

        /// <summary>
        /// Computed on every access, so it reflects whatever Identifier the stored BlockReference
        /// reports at that moment.
        /// </summary>
        public ReferenceIdentifier Identifier => BlockReference.Identifier;
    }
}

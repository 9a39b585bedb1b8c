/*
 * Node for a variable alias whose relative browse path comes from its node data at construction
 * and is exposed read-only through IAliasNode, with the same validation as TopLevelFgAliasNode.
 */
using System;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Aliasing
{
    public class VariableAliasNode : BaseNode, IAliasNode
    {
        private string _relativeBrowsePath;

        public string RelativeBrowsePath
        {
            get { return _relativeBrowsePath; }
            private set { _relativeBrowsePath = value; }
        }

        public VariableAliasNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // A missing RelativeBrowsePathKey and a null or empty value both throw
            // ArgumentException naming nodeData, and a non-string value fails the cast at the
            // assignment.
            if (!nodeData.Data.ContainsKey("RelativeBrowsePathKey"))
            {
                throw new ArgumentException("Relative browse path not found in NodeData", "nodeData");
            }

            RelativeBrowsePath = (string)nodeData.Data["RelativeBrowsePathKey"];

            if (string.IsNullOrEmpty(RelativeBrowsePath))
            {
                throw new ArgumentException(String.Format("Relative browse path not found in NodeData"), "nodeData");
            }
        }
    }
}

/*
 * Node for a top-level alias whose relative browse path is read from its node data at construction
 * and exposed read-only through IAliasNode.
 */
using System;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Aliasing
{
    public class TopLevelFgAliasNode : BaseNode, IAliasNode
    {
        private string _relativeBrowsePath;

        public string RelativeBrowsePath
        {
            get { return _relativeBrowsePath; }
            private set { _relativeBrowsePath = value; }
        }

        public TopLevelFgAliasNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // The base constructor runs first, and this check then requires the key that
            // TopLevelFgAliasReferenceProvider.CreateReferenceInfo stores the resolved menu path
            // under.
            if (!nodeData.Data.ContainsKey("RelativeBrowsePathKey"))
            {
                throw new ArgumentException(String.Format("Menu Name not found in NodeData"), "nodeData");
            }

            // A non-string value fails the cast, and a null or empty string is rejected below.
            RelativeBrowsePath = (string)nodeData.Data["RelativeBrowsePathKey"];

            if (string.IsNullOrEmpty(RelativeBrowsePath))
            {
                throw new ArgumentException("MenuName not found in NodeData", "nodeData");
            }
        }
    }
}

/*
 * Holds an image resource path and a SystemId taken from the node data when it is constructed.
 * Construction fails with ArgumentException if either entry is missing, so both values are set on
 * every constructed instance and cannot change afterwards.
 */
using System;

using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class ResourceImageNode : BaseNode, global::ResourceImageNode
    {
        private string resourceImagePath;
        private SystemId systemId;

        public string ResourceImagePath
        {
            get { return resourceImagePath; }
            private set { resourceImagePath = value; }
        }

        public SystemId SystemId
        {
            get { return systemId; }
            private set { systemId = value; }
        }

        public ResourceImageNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager,
              IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // The path is checked and assigned before the SystemId, so a node lacking both entries
            // reports the missing path first.
            if (!nodeData.Data.ContainsKey("ResourceImagePathKey")) {
                throw new ArgumentException("ResourceImagePathKey not found in Node Data","nodeData");
            }
            ResourceImagePath = (string)nodeData.Data["ResourceImagePathKey"];
            // This lookup uses the key "SystemId", although the exception message names it
            // SystemIdKey.
            if( !nodeData.Data.ContainsKey("SystemId") ) {
                throw new ArgumentException("SystemIdKey not found in Node Data","nodeData");
            }
            SystemId = (SystemId)nodeData.Data["SystemId"];
        }
    }
}

using System.Linq;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// DefaultBlockMenuUidNode
    /// </summary>
    /// <description>
    /// NOTE: < T> Forward reference allows any Method defined in MenuModel to
    /// be referred from the configuration tool. Defines the UID used by the
    /// FDI framework to associate a block menu that can be used with specific
    /// Objects
    /// </description>
    public class DefaultBlockMenuUidNode : BaseUidNode, ConfigNodeAdapter, IConfigurationReferenceOperations,
        INode, IConfigurationReferenceNode, IConfigurationNode
    {
        /// <summary>
        /// Every behaviour from the listed interfaces must come from BaseUidNode, since this class
        /// declares no members. The four arguments go to its constructor unchanged.
        /// </summary>
        public DefaultBlockMenuUidNode(NodeData nodeData,
            INodeBuilder nodeBuilder,
            IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

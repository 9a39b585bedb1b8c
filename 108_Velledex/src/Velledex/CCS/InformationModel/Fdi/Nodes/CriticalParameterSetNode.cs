using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// CriticalParameterSetNode
    /// </summary>
    /// <description>
    /// A list of items of type CriticalParameter, keyed by ItemId. NOTE: < T>
    /// CriticalParameterSet should exist at the device level and it should
    /// aggregate all CriticalParameters in the device. Manufacturers may also
    /// create CriticalParameterSets in Blocks and/or FunctionBlocks that
    /// aggregate the critical parameters in those sub-structures.
    /// </description>
    public class CriticalParameterSetNode : SetNode
    {
        /// <summary>
        /// Adds no members or checks of its own, so item storage and lookup by ItemId come from
        /// SetNode. The four arguments are passed to the base unchanged, in the same order.
        /// </summary>
        public CriticalParameterSetNode(NodeData nodeData,
            INodeBuilder nodeBuilder,
            IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

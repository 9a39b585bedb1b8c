/*
 * Declares a set node type that adds nothing to SetNode; its constructor passes the node data, the
 * builder and both provider managers straight to the base class.
 */
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class UnitRelationSetNode : SetNode
    {
        #region Constructors and Destructor
        /// <summary>
        /// The overridden constructor.
        /// </summary>    
        public UnitRelationSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager) { }
        #endregion
    }
}

using System;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// Represents a Set Node in the information model.
    /// </summary>
    public class RefreshRelationSetNode : SetNode
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">Node data.</param>
        /// <param name="nodeBuilder">Node builder.</param>
        /// <param name="referenceProviderManager">Reference provider manager.</param>
        /// <param name="attributeProviderManager">Attribute provider manager.</param>
        public RefreshRelationSetNode(NodeData data,
                                 INodeBuilder nodeBuilder,
                                 IReferenceProviderManager referenceProviderManager,
                                 IAttributeProviderManager attributeProviderManager)
            : base(data, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

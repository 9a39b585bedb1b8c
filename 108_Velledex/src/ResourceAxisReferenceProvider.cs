/*
 * Maps one AxisDataItem to a HasComponentPrivate reference that points at a ResourceAxisNode,
 * implementing the abstract builder of ResourceReferenceProviderBase for axis entries.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

public class ResourceAxisReferenceProvider : ResourceReferenceProviderBase<AxisDataItem>, IReferenceProvider
{
    #region Constructor
    public ResourceAxisReferenceProvider(IReferenceStore uidContext) : base(uidContext)
    {
    }
    #endregion

    /// <summary>
    /// The target takes the item's BrowseName and an AxisType. The item contributes only its
    /// Definition, stored under "ResourceAxisXmlKey". The other five parameters are copied from the
    /// source node, so the axis node gets the parent's configuration manager, menu type, workspace,
    /// access control node and block information.
    /// </summary>
    protected override ReferenceInfo BuildReferenceInfo(AxisDataItem collection, ConfigurationNode3 sourceNode)
    {
        var additionalParameters = new Dictionary<string, object>
        {
            { "ConfigurationManager", sourceNode.ConfigurationManager },
            { "ResourceAxisXmlKey", collection.Definition },
            { "ResourceMenuTypeKey", sourceNode.ResourceMenuType },
            { "WorkspaceId", sourceNode.WorkspaceHandle },
            { "AccessControlNode", sourceNode.AccessControlNode },
            { "ResourceBlockInformationKey", sourceNode.BlockInformation }
        };

        return new ReferenceInfo(new HasComponentPrivate(),
                                 new NodeInfo(typeof(Velledex.CCS.InformationModel.Fdi.Nodes.ResourceAxisNode), collection.BrowseName, new AxisType(), additionalParameters));
    }
}

/*
 * Maps one ChartDataItem to a HasComponentPrivate reference that points at a ResourceSubUidNode of
 * SubUidType, implementing the ResourceReferenceProviderBase builder for chart entries.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

public class ResourceSubUidReferenceProvider : ResourceReferenceProviderBase<ChartDataItem>, IReferenceProvider
{
    public ResourceSubUidReferenceProvider(IReferenceStore uidContext) : base(uidContext)
    {
    }

    protected override ReferenceInfo BuildReferenceInfo(ChartDataItem collection, ConfigurationNode3 sourceNode)
    {
        // These are the same six parameters the axis provider passes, except that the item's
        // Definition goes under "ResourceXmlKey", so code reading "ResourceAxisXmlKey" will not
        // find it here. The remaining five values come straight from the source node.
        var additionalParameters = new Dictionary<string, object>
        {
            { "ConfigurationManager", sourceNode.ConfigurationManager },
            { "ResourceXmlKey", collection.Definition },
            { "ResourceMenuTypeKey", sourceNode.ResourceMenuType },
            { "WorkspaceId", sourceNode.WorkspaceHandle },
            { "AccessControlNode", sourceNode.AccessControlNode },
            { "ResourceBlockInformationKey", sourceNode.BlockInformation }
        };

        return new ReferenceInfo(new HasComponentPrivate(),
                                 new NodeInfo(typeof(ResourceSubUidNode), collection.BrowseName, new SubUidType(), additionalParameters));
    }
}

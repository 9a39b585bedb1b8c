/*
 * Resolves a single child reference named "UID" for a configuration reference node. Both public
 * methods cast the source node to IConfigurationReferenceNode and call BuildUidNodeReferenceInfo,
 * which copies four of its properties into the node data of a new UidNode description.
 * TryGetReferenceInfo looks the reference up by browse name, and GetAllReferenceInfos lists it
 * when the filter accepts it.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using UaReference = Velledex.CCS.InformationModel.BrowseFiltering.HasComponentPrivate;
using UaType = Velledex.CCS.InformationModel.BrowseFiltering.UidType;


public class UidReferenceProvider2 : IReferenceProvider
{
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        Status status = null;
        // Matching is exact and case-sensitive, so "uid" or a null name falls to the default
        // branch.
        switch (targetBrowseName)
        {
            case "UID":
                {
                    // A direct cast, so a source node of any other type throws
                    // InvalidCastException.
                    var configRefNode = (IConfigurationReferenceNode)sourceNode;
                    validRefInfo = BuildUidNodeReferenceInfo(configRefNode);
                    status = new Status(null, default(StatusType), true);
                    break;
                }
            default:
                // Assigned on this path as well because an out parameter must be set before
                // returning.
                validRefInfo = null;
                status = new Status(StatusCodes.InformationModelStatus.ReferenceNotFound);
                break;
        }

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var refInfos = new List<ReferenceInfo>();

        var configRefNode = (IConfigurationReferenceNode)sourceNode;

        var uidInfo = BuildUidNodeReferenceInfo(configRefNode);
        // When the filter rejects the UID info, the returned list is empty.
        if (!filter.Validate(uidInfo)) { /*No UID for this instance*/  }
        else { refInfos.Add(uidInfo); }

        return refInfos;
    }

    private ReferenceInfo BuildUidNodeReferenceInfo(IConfigurationReferenceNode configRefNode)
    {
        // The "WorkspaceId" key holds the node's WorkspaceHandle value.
        var nodeData = new Dictionary<string, object>()
        {
            { "ConfigurationManager", configRefNode.ConfigurationManager },
            { "ConfigurationReference", configRefNode.ConfigurationReference },
            { "WorkspaceId", configRefNode.WorkspaceHandle },
            { "AccessControlNode", configRefNode.AccessControlNode },
        };
        return new ReferenceInfo(new UaReference(), new NodeInfo(typeof(UidNode), "UID", new UaType(), nodeData));
    }
}

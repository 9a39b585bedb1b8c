/*
 * Turns entries from an IReferenceStore, looked up by the source node's node id, into references
 * of that node. Only MemberReferenceItem entries count. Each one becomes a ReferenceInfo through
 * ConfigurationReferenceProviderUtility.BuildReferenceInfo, using the source node's configuration
 * manager and access control node plus the entry's item, browse name and workspace.
 * ReferenceInfoFactory separately packs a view node, a workspace and a reference identifier into
 * the additional properties of a NodeInfo.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using System;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;

/// <summary>
/// Serves one owner context's configuration entries as references of a source node, looked up by
/// the source node's node id.
/// </summary>
public class ConfigurationReferenceProvider3 : IReferenceProvider
{
    /// <summary>
    /// Both methods read this store; they never write to it.
    /// </summary>
    private readonly IReferenceStore _ownerNode;

    public ConfigurationReferenceProvider3(IReferenceStore ownerNode)
    {
        _ownerNode = ownerNode;
    }

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext,
        out ReferenceInfo validRefInfo)
    {
        // This failure status is returned, with validRefInfo left null, when the name is not found
        // or the entry is not a MemberReferenceItem.
        Status valid = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
        // The cast throws InvalidCastException when the source node does not implement
        // IConfigurationNode, before any lookup is tried.
        var viewNode = (IConfigurationNode)sourceNode;
        validRefInfo = null;
        NamedItem configurationUidNode = null;
        if (!_ownerNode.TryGetReference(sourceNode.NodeId, targetBrowseName,
            out configurationUidNode))
        {
            return valid;
        }

        // Any other entry kind stored under the name is treated as not found, even though the
        // store lookup succeeded.
        var memberReference = configurationUidNode as MemberReferenceItem;
        if (memberReference == null)
        {
            return valid;
        }

        // A single-name lookup builds the target as a UidRequestNode, while the listing builds the
        // same entry as a UidNode.
        validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(memberReference.Item, viewNode.ConfigurationManager,
            viewNode.AccessControlNode, ((BookmarkEntry)memberReference).BrowseName,
            new NodeType(typeof(UidType), typeof(UidRequestNode), typeof(HasComponentPrivate)),
            memberReference.WorkspaceHandle);
        // On success the status has a null code and validRefInfo is set.
        valid = new Status(null, default(StatusType), true);
        return valid;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var viewNode = (IConfigurationNode)sourceNode;
        List<ReferenceInfo> referenceList = new List<ReferenceInfo>();
        // Entries are visited in the order the store returns them, and non-member entries are
        // skipped without error.
        foreach (var enumeratedConfigurationUidNode in _ownerNode.GetReferencesById(sourceNode.NodeId))
        {
            var memberReference = enumeratedConfigurationUidNode as MemberReferenceItem;
            if (memberReference == null)
            {
                continue;
            }
            ReferenceInfo refInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(memberReference.Item, viewNode.ConfigurationManager,
                viewNode.AccessControlNode, ((BookmarkEntry)memberReference).BrowseName,
                new NodeType(typeof(UidType), typeof(UidNode), typeof(HasComponentPrivate)),
                memberReference.WorkspaceHandle);
            // The filter sees the fully built ReferenceInfo, so an entry the filter rejects still
            // costs a BuildReferenceInfo call.
            if (filter.Validate(refInfo))
            {
                referenceList.Add(refInfo);
            }
        }
        return referenceList;
    }
}

public abstract class ReferenceInfoFactory
{
    public ReferenceInfo CreateReferenceInfo(INode node, WorkspaceHandle workspaceHandle,
        ReferenceIdentifier referenceIdentifier, BaseReferenceType wsType, Type nodeType, string browseName)
    {
        // Throws InvalidCastException when the node is not an IViewNode, before anything is built.
        var topologyNode = (IViewNode)node;
        var additionalProperties = new Dictionary<string, object>
        {
            { "ViewNodeKey", topologyNode},
            { "WorkspaceId", workspaceHandle },
            { "ReferenceIdentifierKey", referenceIdentifier }
        };
        // The element type is always a new TopologyElementType, whatever nodeType is passed in.
        return new ReferenceInfo(wsType, new NodeInfo(nodeType, browseName, new TopologyElementType(), additionalProperties));
    }
}

/*
 * Exposes stored bookmark entries as browsable child references of a node. Both public lookups
 * query the shared reference store by the source node's id, drop any entry that is not
 * BookmarkData, and pass each remaining item to GetReferenceInfo. That builds a private component
 * reference to a BookmarkNode named after the item. The single lookup reports its outcome through
 * a Status, while enumeration applies the caller's filter.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;
using BrowseFiltering = Velledex.CCS.InformationModel.BrowseFiltering;
using Data = Velledex.CCS.InformationModel.Data;
using Nodes = Velledex.CCS.InformationModel.Fdi.Nodes;

/// <summary>
/// Supplies one bookmark child per stored BookmarkData under the source node, looked
/// up by node id in the root context.
/// </summary>
public class ConfigurationReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// Queried by node id in both lookups and never reassigned after construction.
    /// </summary>
    private readonly IReferenceStore _root;

    public ConfigurationReferenceProvider(IReferenceStore aRoot)
    {
        _root = aRoot;
    }

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out Data.ReferenceInfo validRefInfo)
    {
        // Starts as failure, so a missing name and a found entry that is not BookmarkData both
        // return failure with a null reference info.
        Status status = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);

        validRefInfo = null;

        if (_root.TryGetReference(sourceNode.NodeId, targetBrowseName, out NamedItem aBookmark))
        {
            var item = aBookmark as BookmarkData;

            if (item != null)
            {
                validRefInfo = GetReferenceInfo(sourceNode, item);
                // Success is reported only after the reference info has been built.
                status = new Status(null, default(StatusType), true);
            }
        }

        return status;
    }

    public IEnumerable<Data.ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, Data.IFilter filter)
    {
        List<Data.ReferenceInfo> targetRefInfo = new List<Data.ReferenceInfo>();

        foreach (NamedItem entry in _root.GetReferencesById(sourceNode.NodeId))
        {
            // Non-bookmark entries are skipped without error, so the result can be shorter than
            // the store's list, and it is empty when the node has no entries.
            var item = entry as BookmarkData;

            if (item == null)
            {
                continue;
            }

            Data.ReferenceInfo refInfo = GetReferenceInfo(sourceNode, item);

            // The filter sees the fully built reference info, including its reference type, node
            // type and name.
            if (filter.Validate(refInfo))
            {
                targetRefInfo.Add(refInfo);
            }
        }

        return targetRefInfo;
    }

    private Data.ReferenceInfo GetReferenceInfo(INode sourceNode, BookmarkData item)
    {
        // The cast throws InvalidCastException unless the source node is a ConfigurationAwareNode,
        // so callers must only pass such nodes.
        var configurationNode = (ConfigurationAwareNode)sourceNode;

        // BookmarkNode loads from these five keys; the manager, access control node and workspace
        // come from the parent, the rest from the stored item.
        var bookmarkInfoData = new Dictionary<string, object>
                               {
                                   { "ConfigurationManager",   configurationNode.View.ConfigurationManager },
                                   { "ConfigurationReference", item.Reference },
                                   { "WorkspaceId",            configurationNode.WorkspaceHandle },
                                   { "AccessControlNode",      configurationNode.View.AccessControlNode },
                                   { "GeneratorType",          item.ValueType }
                               };

        return new Data.ReferenceInfo(new BrowseFiltering.HasComponentPrivate(),
                                      new Data.NodeInfo(typeof(Nodes.BookmarkNode), item.GetName(),
                                                        new BrowseFiltering.BookmarkType(), bookmarkInfoData));
    }
}

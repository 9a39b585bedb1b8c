/*
 * Resolves references from a configuration node to its attribute entries, which it looks up by the
 * node's id in an injected reference store. Each AttributeAccessEntry becomes a ReferenceInfo
 * through ConfigurationReferenceProviderUtility.BuildReferenceInfo. The node type is always
 * AxisType, AxisNode and HasComponentPrivate, and the source node supplies the configuration
 * manager, access control node and workspace handle. Entries of other kinds are skipped, both in
 * the single lookup and in the full listing.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

public class ConfigurationReferenceProvider5 : IReferenceProvider
{
    private readonly IReferenceStore _uidContext;

    public ConfigurationReferenceProvider5(IReferenceStore uidContext)
    {
        _uidContext = uidContext;
    }

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        // Starts as a failure and becomes true only when the name resolves to an attribute entry,
        // so a found entry of another kind still returns false with null info.
        var status = new Status(null, StatusType.General, false);
        // The cast runs before the lookup, so a node that is not an IConfigurationReferenceNode
        // throws even when no name matches.
        var referenceNode = (IConfigurationReferenceNode)sourceNode;
        validRefInfo = null;
        if (_uidContext.TryGetReference(sourceNode.NodeId, targetBrowseName, out var entry))
        {
            if (entry is AttributeAccessEntry attributeEntry)
            {
                validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(attributeEntry.Item, referenceNode.ConfigurationManager, referenceNode.AccessControlNode, attributeEntry.BrowseName, new NodeType(typeof(AxisType), typeof(AxisNode), typeof(HasComponentPrivate)), referenceNode.WorkspaceHandle);

                status = new Status(null, StatusType.General, true);
            }
        }

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var referenceNode = (IConfigurationReferenceNode)sourceNode;
        var result = new List<ReferenceInfo>();

        foreach (var entry in _uidContext.GetReferencesById(sourceNode.NodeId))
        {
            if (entry is AttributeAccessEntry attributeEntry)
            {
                var refInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(attributeEntry.Item, referenceNode.ConfigurationManager, referenceNode.AccessControlNode, attributeEntry.BrowseName, new NodeType(typeof(AxisType), typeof(AxisNode), typeof(HasComponentPrivate)), referenceNode.WorkspaceHandle);
                // Only infos the filter accepts are kept; a null filter throws once an attribute
                // entry is reached.
                if (filter.Validate(refInfo))
                    result.Add(refInfo);
            }
        }
        // A new list, empty when no entry is an attribute entry.
        return result;
    }
}

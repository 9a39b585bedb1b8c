/*
 * Resolves action references for a configuration node from a reference store keyed by the node's
 * id, turning each AccessKeyItem into a ReferenceInfo for a UserActionNode linked by
 * HasComponentPrivate. TryGetReferenceInfo looks up one target by browse name, and
 * GetAllReferenceInfos walks every reference of the node and keeps those the filter accepts. Both
 * methods cast the source node to IConfigurationReferenceNode.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

public class ActionReferenceProvider : IReferenceProvider
{
    private readonly IReferenceStore _uidContext;

    public ActionReferenceProvider(IReferenceStore uidContext)
    {
        _uidContext = uidContext;
    }
    
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        // The default is a Good status whose last argument is false; it is returned unchanged on
        // any miss, so callers must tell a hit from a miss by more than the status type.
        Status status = new Status(StatusCodes.InformationModelStatus.Unknown, StatusType.Good, false);
        // The cast runs before the lookup, so a source node of another type throws
        // InvalidCastException even when nothing would match.
        var topologyElementNode = (IConfigurationReferenceNode) sourceNode;
        validRefInfo = null;

        if (_uidContext.TryGetReference(sourceNode.NodeId, targetBrowseName, out var reference))
        {
            // A stored reference that is not an AccessKeyItem is treated the same as no reference.
            var action = reference as AccessKeyItem;
            if (action != null)
            {
                validRefInfo = ConfigurationReferenceProviderUtility.BuildActionReferenceInfo(
                    action.Item,
                    topologyElementNode.ConfigurationManager,
                    topologyElementNode.AccessControlNode,
                    action.GetName(),
                    new NodeType(typeof(ActionType), typeof(UserActionNode), typeof(HasComponentPrivate)),
                    topologyElementNode.WorkspaceHandle,
                    action.ActionType);
                // The status is replaced only once an action reference has actually been built.
                status = new Status(null, StatusType.Good, true);
            }
        }

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var topologyElementNode = (IConfigurationReferenceNode)sourceNode;
        var refInfos = new List<ReferenceInfo>();
        foreach (var action in _uidContext.GetReferencesById(sourceNode.NodeId))
        {
            // Entries of other kinds are skipped silently rather than reported.
            if (action is AccessKeyItem actionReference)
            {
                var refInfo = ConfigurationReferenceProviderUtility.BuildActionReferenceInfo(
                    actionReference.Item,
                    topologyElementNode.ConfigurationManager,
                    topologyElementNode.AccessControlNode,
                    actionReference.GetName(),
                    new NodeType(typeof(ActionType), typeof(UserActionNode), typeof(HasComponentPrivate)),
                    topologyElementNode.WorkspaceHandle,
                    actionReference.ActionType);
                // Each reference info is built before filtering, so rejected entries still cost a
                // build.
                if (filter.Validate(refInfo))
                    refInfos.Add(refInfo);
            }
        }

        return refInfos;
    }
}

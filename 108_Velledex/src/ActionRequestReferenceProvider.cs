/*
 * Resolves entries stored in an IReferenceStore under an action node into reference infos, either
 * one by browse name or all at once. Both lookups keep only WorkspaceReferenceSettings entries and
 * pass them to TryBuild, which chooses the node kind from the referenced DD item.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// The nodes a running action's requests point at: the action manager (051's ActionRequestHandlerBase) leaves a
/// WorkspaceReferenceSettings under the action node for the request's action context or its parameter, named by the
/// item's attribute access key; this provider gives that item's node (a variable or a method) in the workspace of the
/// entry, the workspace the action runs in.
/// </summary>
public class ActionRequestReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// The store of per-node entries; both lookups key it by the source node's NodeId.
    /// </summary>
    private readonly IReferenceStore _referenceStore;

    public ActionRequestReferenceProvider(IReferenceStore referenceStore)
    {
        _referenceStore = referenceStore;
    }

    /// <summary>
    /// A missing entry, or an entry that is not WorkspaceReferenceSettings, returns
    /// ReferenceNotFound with an OK type and a false flag instead of throwing.
    /// </summary>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        if (_referenceStore.TryGetReference(sourceNode.NodeId, targetBrowseName, out var entry) && entry is WorkspaceReferenceSettings settings)
        {
            // The source node is cast to IConfigurationNode without a check, so a source of
            // another node type throws InvalidCastException.
            return TryBuild((IConfigurationNode)sourceNode, settings, callContext, out validRefInfo);
        }

        return new Status(StatusCodes.InformationModelStatus.ReferenceNotFound, StatusType.OK, false);
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var referenceInfos = new List<ReferenceInfo>();
        foreach (var entry in _referenceStore.GetReferencesById(sourceNode.NodeId))
        {
            // Entries of another type, entries that fail to build and entries the filter rejects
            // are skipped without error; the order follows the store's enumeration.
            if (entry is WorkspaceReferenceSettings settings && TryBuild((IConfigurationNode)sourceNode, settings, callContext, out var refInfo).IsSuccessful && filter.Validate(refInfo))
            {
                referenceInfos.Add(refInfo);
            }
        }

        return referenceInfos;
    }

    private static Status TryBuild(IConfigurationNode actionNode, WorkspaceReferenceSettings settings, CallContext callContext, out ReferenceInfo refInfo)
    {
        refInfo = null;
        // A referenced DD Action becomes a UserActionNode under HasComponentPrivate in the entry's
        // workspace, and this branch always reports success.
        if (settings.Reference.DdItem is Action)
        {
            refInfo = ConfigurationReferenceProviderUtility.BuildActionReferenceInfo(settings.Reference, actionNode.ConfigurationManager, actionNode.AccessControlNode, settings.GetName(),
                new NodeType(typeof(ActionType), typeof(UserActionNode), typeof(HasComponentPrivate)), settings.WorkspaceHandle, ActionTypeEnum.UserActions);
            return new Status(null, StatusType.OK, true);
        }

        if (settings.Reference.DdItem is Variable)
        {
            // A Variable first needs its variable type read from the configuration in the entry's
            // workspace; a failed read is returned unchanged and no reference is built.
            Status status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(actionNode.ConfigurationManager, settings.WorkspaceHandle, settings.Reference, callContext, out VariableTypeEnum variableType);
            return status.IsSuccessful
                ? VariableReferenceProviderUtility.TryBuildVariableReference(settings.Reference, actionNode.ConfigurationManager, actionNode.AccessControlNode, settings.WorkspaceHandle,
                    settings.GetName(), false, false, false, typeof(HasComponentPrivate), variableType, out refInfo)
                : status;
        }

        // Any other DD item kind gives ReferenceNotFound, which GetAllReferenceInfos treats as an
        // entry to skip.
        return new Status(StatusCodes.InformationModelStatus.ReferenceNotFound, StatusType.OK, false);
    }
}

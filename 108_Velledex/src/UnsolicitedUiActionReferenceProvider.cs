/*
 * Two reference providers turn action entries tied to a node into ReferenceInfo objects, either
 * for one browse name or for every entry that passes a filter.
 * UnsolicitedUiActionReferenceProvider reads bookmarked entries from an injected IReferenceStore
 * and keeps only ActionNodeDescriptor entries. ActionReferenceProvider2 asks the configuration
 * layer synchronously for the node's action set or for a single action by name. Each provider
 * builds its entries through ConfigurationReferenceProviderUtility with a fixed NodeType. The
 * source node is cast to IViewNode or IActionSetHolder, so a node of another type raises
 * InvalidCastException.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
///     Unsolicited UI Action Reference Provider
/// </summary>
public class UnsolicitedUiActionReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// Lookups use the source node id, together with a browse name for a single lookup or alone to
    /// list every entry for that node.
    /// </summary>
    private readonly IReferenceStore uidContext;

    public UnsolicitedUiActionReferenceProvider(IReferenceStore uidContext)
    {
        this.uidContext = uidContext;
    }

    #region IReferenceProvider implementation

    #region IReferenceProvider.TryGetReferenceInfo

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext,
        out ReferenceInfo validRefInfo)
    {
        // Starts as a failure with default code and type, so a missing bookmark or a bookmark that
        // is not an ActionNodeDescriptor returns unsuccessful with no specific code.
        // ActionReferenceProvider2 reports UndefinedBrowseName instead.
        var status = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
        // The cast runs before the lookup, so a source node that is not an IViewNode throws even
        // when no bookmark exists.
        var viewNode = (IViewNode) sourceNode;
        validRefInfo = null;
        NamedItem entry = null;
        if (uidContext.TryGetReference(sourceNode.NodeId, targetBrowseName, out entry))
        {
            // Only ActionNodeDescriptor bookmarks describe actions. Other bookmark kinds are treated as
            // not found here and skipped in GetAllReferenceInfos.
            var handle = entry as ActionNodeDescriptor;
            if (handle != null)
            {
                // The reference name comes from the descriptor's GetName, not from
                // targetBrowseName, and the action type is copied from the descriptor.
                validRefInfo = ConfigurationReferenceProviderUtility.BuildUnsolicitedUiActionReferenceInfo(
                    viewNode.ConfigurationManager,
                    viewNode.AccessControlNode,
                    handle.GetName(), new NodeType(typeof(ActionType),
                        typeof(UnsolicitedUiActionNode),
                        typeof(HasComponentPrivate)), handle.ActionType);
                // Success carries a null status code; the default code is used only for the
                // failure set above.
                status = new Status(null, default(StatusType), true);
            }
        }

        return status;
    }

    #endregion

    #region IReferenceProvider.GetAllReferenceInfos

    /// <summary>
    ///     Enumerate the bookmarked action handles of the node and format into reference info.
    /// </summary>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext,
        IFilter filter)
    {
        var viewNode = (IViewNode) sourceNode;
        var referenceInfos = new List<ReferenceInfo>();
        // Entries are handled in the order the store yields them, and duplicates are not removed.
        foreach (var entry in uidContext.GetReferencesById(sourceNode.NodeId))
        {
            var handle = entry as ActionNodeDescriptor;
            if (handle == null)
            {
                continue;
            }

            var referenceInfo =
                ConfigurationReferenceProviderUtility.BuildUnsolicitedUiActionReferenceInfo(
                    viewNode.ConfigurationManager,
                    viewNode.AccessControlNode,
                    handle.GetName(),
                    new NodeType(typeof(ActionType), typeof(UnsolicitedUiActionNode),
                        typeof(HasComponentPrivate)), handle.ActionType);
            // Every descriptor is built before filtering, so rejected entries still cost a build
            // call.
            if (filter.Validate(referenceInfo))
            {
                referenceInfos.Add(referenceInfo);
            }
        }

        // The list is filled eagerly and is empty, not null, when the node has no action
        // descriptors or the filter rejects all of them.
        return referenceInfos;
    }

    #endregion

    #endregion
}

/// <summary>
///     Device Action Reference Provider.
/// </summary>
public class ActionReferenceProvider2 : IReferenceProvider
{
    #region IReferenceProvider implementation

    #region IReferenceProvider.TryGetReferenceInfo

    /// <summary>
    ///     Try to get reference info (Use Configuration)
    /// </summary>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext,
        out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        // The wrapper call blocks until the configuration answers, and the source node must
        // implement IActionSetHolder.
        var configActionResult =
            ConfigurationSynchronousWrapper.GetActionByName((IActionSetHolder) sourceNode, targetBrowseName,
                callContext);
        var reference = configActionResult.Action;
        var result = configActionResult.Status;

        // A configuration failure is passed back unchanged, with validRefInfo left null.
        if (result.IsSuccessful == false)
        {
            return result;
        }

        // The name check is ordinal and case-sensitive, so a request for "Reset" that returns an
        // action named "reset" yields UndefinedBrowseName. The cast throws if DdItem is not an
        // Action.
        if (reference == null || ((Action) reference.DdItem).Name != targetBrowseName)
        {
            return new Status(StatusCodes.InformationModelStatus.UndefinedBrowseName, default(StatusType), false);
        }

        validRefInfo = BuildReferenceInfo(sourceNode, reference);
        result = new Status(null, default(StatusType), true);
        return result;
    }

    #endregion

    #region IReferenceProvider.GetAllReferenceInfos

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext,
        IFilter filter)
    {
        // A failed action-set fetch throws here, whereas TryGetReferenceInfo reports failure
        // through its returned status.
        var actionReferences = RetrieveAndEnumerateDeviceActions((IActionSetHolder) sourceNode, callContext);
        var referenceInfos = new List<ReferenceInfo>();
        foreach (var action in actionReferences)
        {
            var referenceInfo = BuildReferenceInfo(sourceNode, action);
            if (filter.Validate(referenceInfo))
            {
                referenceInfos.Add(referenceInfo);
            }
        }

        return referenceInfos;
    }

    #endregion

    #endregion

    #region Helper methods

    /// <summary>
    /// Turns a failed status into a StatusException whose message names the node's browse name and
    /// the status.
    /// </summary>
    private static IEnumerable<Reference> RetrieveAndEnumerateDeviceActions(IActionSetHolder sourceNode,
        CallContext callContext)
    {
        var getActionSetResult =
            ConfigurationSynchronousWrapper.GetActionSet(sourceNode, callContext);

        if (getActionSetResult.Status.IsSuccessful == false)
        {
            throw new StatusException(getActionSetResult.Status,
                $"Bad status attempting to BeginGetActionSet: Items reference for Node {((INode) sourceNode).BrowseName}, with status {getActionSetResult.Status}");
        }

        // The action sequence is returned as the configuration gave it, without a null check or
        // any filtering.
        return getActionSetResult.Actions;
    }

    private ReferenceInfo BuildReferenceInfo(INode sourceNode, Reference action)
    {
        // The source node must implement IActionSetHolder. Its topology element supplies the
        // configuration manager, access control node and workspace for every entry.
        var holder = (IActionSetHolder) sourceNode;
        // Every entry is tagged ActionTypeEnum.UserActions, unlike the unsolicited provider, which
        // takes its action type from each descriptor.
        return ConfigurationReferenceProviderUtility.BuildActionReferenceInfo(action,
            holder.TopologyElementNode.View.ConfigurationManager,
            holder.TopologyElementNode.View.AccessControlNode,
            ((Action) action.DdItem).Name,
            new NodeType(typeof(ActionType), typeof(UserActionNode), typeof(HasComponentPrivate)),
            holder.TopologyElementNode.WorkspaceHandle, ActionTypeEnum.UserActions);
    }

    #endregion
}

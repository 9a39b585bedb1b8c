/*
 * Turns the configuration manager's Begin/End asynchronous operations into blocking calls. Each
 * static method builds a specifier from its arguments, starts the operation with an empty callback
 * and null state, and passes the returned IAsyncResult straight to the matching End method. Under
 * the Begin/End pattern, that End call waits for the operation to finish and returns the typed
 * result. The class keeps no state of its own, so the methods can be called in any order and from
 * any caller that can afford to block. Node-based methods reach the manager either through the
 * node's own ConfigurationManager or through its topology element's View.ConfigurationManager.
 * TryGetChildren is the only method that chains two operations.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi
{
    // WARNING: most callers using this class should really call it async, we really want to keep this very small and only for certain cases
    public class ConfigurationSynchronousWrapper
    {
        /// <summary>
        /// Convenience overload that takes both the workspace handle and the configuration manager
        /// from the same node, so the lookup runs in that node's workspace; a null node fails
        /// before any request is made.
        /// </summary>
        public static Status TryGetChildren(IConfigurationNode configurationNode,
                                   CallContext callContext, Reference reference, AttributeKeyword attributeKeyword, out IEnumerable<Reference> references)
        {
            return TryGetChildren(configurationNode.WorkspaceHandle, configurationNode.ConfigurationManager, callContext, reference, attributeKeyword, out references);
        }

        /// <summary>
        /// Resolves a two-level path: first the child of reference selected by attributeKeyword,
        /// then all children of that child. For example, if keyword K under reference R yields
        /// child C, references receives C's children, not R's. The returned Status is from
        /// whichever step finished last.
        /// </summary>
        public static Status TryGetChildren(WorkspaceHandle workspaceHandle, IConfigurationManager configurationManager, CallContext context, Reference reference, AttributeKeyword attributeKeyword, out IEnumerable<Reference> references)
        {
            // The out parameter is cleared first so the early return below leaves it null rather
            // than unassigned.
            references = null;
            // The End call is wrapped around the Begin call, so the thread blocks here until the
            // keyword lookup completes; the empty callback means completion is observed only
            // through End.
            GetChildResult result = configurationManager.EndGetChildByAttributeKeyword(
                configurationManager.BeginGetChildByAttributeKeyword(
                    new GetChildByAttributeKeywordSpecifier(
                        reference.Identifier,
                        workspaceHandle,
                        attributeKeyword,
                        context),
                    asyncResult => { }, null));

            // If the keyword lookup fails, its status is returned unchanged and the second request
            // is never sent, so callers see references as null together with a failed status.
            if (result.Status.IsSuccessful == false)
            {
                return result.Status;
            }

            // The identifier of the resolved child, not the original reference, becomes the parent
            // for this listing, while the workspace handle and call context carry over from the
            // first step.
            IAsyncResult getChildrenAsyncResult = configurationManager.BeginGetChildren(new GetChildrenSpecifier(
                    result.Child.Identifier,
                    workspaceHandle,
                    context),
                asyncResult => { }, null);

            GetChildrenResult childrenResult = configurationManager.EndGetChildren(getChildrenAsyncResult);
            Status status = childrenResult.Status;
            // Children is handed out whatever the listing status is, so callers should check the
            // returned Status before reading references.
            references = childrenResult.Children;

            return status;
        }


        /// <summary>
        /// The reference node must also be an IConfigurationNode, because the workspace handle and
        /// manager are read through that interface; a node that does not implement it makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public static GetChildResult GetChildByAttributeKeyword(IConfigurationReferenceNode configurationNode, AttributeKeyword attributeKeyword, CallContext context)
        {
            // The parent identifier comes from the node's ConfigurationReference, so the child is
            // looked up under the node itself rather than under a separately passed reference.
            GetChildByAttributeKeywordSpecifier specifier = new GetChildByAttributeKeywordSpecifier(
                configurationNode.ConfigurationReference.Identifier,
                ((IConfigurationNode)configurationNode).WorkspaceHandle,
                attributeKeyword,
                context);

            IAsyncResult getChildAttributeKeywordAsyncResult = ((IConfigurationNode)configurationNode).ConfigurationManager.BeginGetChildByAttributeKeyword(specifier, asyncResult => { }, null);

            return ((IConfigurationNode)configurationNode).ConfigurationManager.EndGetChildByAttributeKeyword(getChildAttributeKeywordAsyncResult);
        }

        /// <summary>
        /// Unlike the overload above, the parent is given as a raw DdItemReferenceIdentifier, while
        /// the workspace handle and manager still come from configurationNode.
        /// </summary>
        public static GetChildResult GetChildByAttributeKeyword(IConfigurationNode configurationNode, DdItemReferenceIdentifier referenceIdentifier, AttributeKeyword attributeKeyword, CallContext context)
        {
            GetChildByAttributeKeywordSpecifier specifier = new GetChildByAttributeKeywordSpecifier(
                referenceIdentifier,
                configurationNode.WorkspaceHandle,
                attributeKeyword,
                context);

            IAsyncResult getChildAttributeKeywordAsyncResult =
                configurationNode.ConfigurationManager.BeginGetChildByAttributeKeyword(specifier, asyncResult => { }, null);

            return configurationNode.ConfigurationManager.EndGetChildByAttributeKeyword(getChildAttributeKeywordAsyncResult);
        }

        /// <summary>
        /// Lists the direct children of reference in the node's workspace, using the node's own
        /// configuration manager; the result's status must be checked before its children are used.
        /// </summary>
        public static GetChildrenResult GetChildren(IConfigurationNode configurationNode, Reference reference, CallContext callContext)
        {
            GetChildrenSpecifier specifier = new GetChildrenSpecifier(
                reference.Identifier,
                configurationNode.WorkspaceHandle,
                callContext);

            IAsyncResult getChildrenAsyncResult = configurationNode.ConfigurationManager.BeginGetChildren(specifier, asyncResult => { }, null);

            return configurationNode.ConfigurationManager.EndGetChildren(getChildrenAsyncResult);
        }

        /// <summary>
        /// elementIndex is unsigned, so negative indices cannot be expressed; whether an index past
        /// the last element fails or returns an empty child is decided by the manager and reported
        /// in the result.
        /// </summary>
        public static GetChildResult GetChildByIndex(IConfigurationNode configurationNode, Reference reference, uint elementIndex, CallContext callContext)
        {
            GetChildByIndexSpecifier specifier = new GetChildByIndexSpecifier(
                reference.Identifier,
                configurationNode.WorkspaceHandle,
                elementIndex,
                callContext);

            IAsyncResult getChildByIndexAsyncResult = configurationNode.ConfigurationManager.BeginGetChildByIndex(specifier, asyncResult => { }, null);

            return configurationNode.ConfigurationManager.EndGetChildByIndex(getChildByIndexAsyncResult);
        }

        /// <summary>
        /// The specifier carries only the topology element's identifier and the call context, with
        /// no workspace handle, unlike the by-name menu lookup below.
        /// </summary>
        public static GetTopLevelMenusResult GetTopLevelMenus(ITopologyElementNode topologyElementNode, CallContext context)
        {
            GetTopLevelMenuSpecifier specifier = new GetTopLevelMenuSpecifier(
                topologyElementNode.Identifier,
                context);

            IAsyncResult getTopLevelMenusAsyncResult = topologyElementNode.View.ConfigurationManager.BeginGetTopLevelMenus(specifier, asyncResult => { }, null);

            return topologyElementNode.View.ConfigurationManager.EndGetTopLevelMenus(getTopLevelMenusAsyncResult);
        }

        /// <summary>
        /// The lookup is keyed by the workspace node's identifier plus its workspace handle.
        /// </summary>
        public static GetTopLevelMenuByNameResult GetTopLevelMenuByName(ITopologyElementNode workspaceNode, string topLevelMenuName, CallContext context)
        {
            // The menu name is passed as given; any matching rules, such as case handling, belong
            // to the configuration manager.
            GetTopLevelMenuByNameSpecifier specifier = new GetTopLevelMenuByNameSpecifier(
                workspaceNode.Identifier,
                workspaceNode.WorkspaceHandle,
                topLevelMenuName,
                context);

            IAsyncResult getTopLevelMenuByNameAsyncResult = workspaceNode.View.ConfigurationManager.BeginGetTopLevelMenuByName(specifier, asyncResult => { }, null);

            return workspaceNode.View.ConfigurationManager.EndGetTopLevelMenuByName(getTopLevelMenuByNameAsyncResult);
        }

        /// <summary>
        /// The parameter, reference-array, collection, unit-relation and refresh-relation set
        /// getters below share one shape. Each builds its specifier from the set node's
        /// configuration reference and then waits on the view's configuration manager.
        /// </summary>
        public static GetParameterSetResult GetParameterSet(ISetNode parameterSetNode, CallContext context)
        {
            // The set node is used only to reach its topology element, and the specifier is keyed
            // by that element's identifier with no workspace handle, so every set node sharing one
            // topology element yields the same request.
            GetParameterSetSpecifier specifier = new GetParameterSetSpecifier(
                parameterSetNode.TopologyElementNode.Identifier,
                context);

            // The manager is reached through the topology element's view; a set node whose
            // topology element or view is null fails here with a NullReferenceException.
            IAsyncResult getParameterSetAsyncResult = parameterSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetParameterSet(specifier, asyncResult => { }, null);

            return parameterSetNode.TopologyElementNode.View.ConfigurationManager.EndGetParameterSet(getParameterSetAsyncResult);
        }

        public static GetReferenceArraySetResult GetReferenceArraySet(ISetNode referenceArraySetNode, CallContext context)
        {
            GetReferenceArraySetSpecifier specifier = new GetReferenceArraySetSpecifier(
                referenceArraySetNode.TopologyElementNode.Identifier,
                context);

            IAsyncResult getReferenceArraySetAsyncResult = referenceArraySetNode.TopologyElementNode.View.ConfigurationManager.BeginGetReferenceArraySet(specifier, asyncResult => { }, null);

            return referenceArraySetNode.TopologyElementNode.View.ConfigurationManager.EndGetReferenceArraySet(getReferenceArraySetAsyncResult);
        }

        public static GetCollectionSetResult GetCollectionSet(ISetNode collectionSetNode, CallContext context)
        {
            GetCollectionSetSpecifier specifier = new GetCollectionSetSpecifier(
                collectionSetNode.TopologyElementNode.Identifier,
                context);

            IAsyncResult getCollectionAsyncResult = collectionSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetCollectionSet(specifier, asyncResult => { }, null);

            return collectionSetNode.TopologyElementNode.View.ConfigurationManager.EndGetCollectionSet(getCollectionAsyncResult);
        }

        public static GetUnitRelationSetResult GetUnitRelationSet(ISetNode unitRelationSetNode, CallContext context)
        {
            GetUnitRelationSetSpecifier specifier = new GetUnitRelationSetSpecifier(
                unitRelationSetNode.TopologyElementNode.Identifier,
                context);

            IAsyncResult getUnitRelationSetAsyncResult = unitRelationSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetUnitRelationSet(specifier, asyncResult => { }, null);

            return unitRelationSetNode.TopologyElementNode.View.ConfigurationManager.EndGetUnitRelationSet(getUnitRelationSetAsyncResult);
        }

        public static GetRefreshRelationSetResult GetRefreshRelationSet(ISetNode refreshRelationSetNode, CallContext context)
        {
            GetRefreshRelationSetSpecifier specifier = new GetRefreshRelationSetSpecifier(
                refreshRelationSetNode.TopologyElementNode.Identifier,
                context);

            IAsyncResult getRefreshRelationSetAsyncResult = refreshRelationSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetRefreshRelationSet(specifier, asyncResult => { }, null);

            return refreshRelationSetNode.TopologyElementNode.View.ConfigurationManager.EndGetRefreshRelationSet(getRefreshRelationSetAsyncResult);
        }

        public static GetItemByNameResult GetUnitRelationByName(ISetNode unitRelationSetNode, string unitRelationName, CallContext context)
        {
            // Named lookups, unlike the whole-set getters, include the topology element's
            // workspace handle. Unit and refresh relation lookups share GetItemByNameSpecifier and
            // GetItemByNameResult, so only the Begin/End pair chosen decides which kind of item is
            // searched.
            GetItemByNameSpecifier specifier = new GetItemByNameSpecifier(
                unitRelationSetNode.TopologyElementNode.Identifier,
                unitRelationSetNode.TopologyElementNode.WorkspaceHandle,
                unitRelationName,
                context);

            IAsyncResult getUnitRelationByNameAsyncResult = unitRelationSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetUnitRelationByName(specifier, asyncResult => { }, null);

            return unitRelationSetNode.TopologyElementNode.View.ConfigurationManager.EndGetUnitRelationByName(getUnitRelationByNameAsyncResult);
        }

        public static GetItemByNameResult GetRefreshRelationByName(ISetNode refreshRelationSetNode, string refreshRelationName, CallContext context)
        {
            // Same specifier shape as the unit relation lookup above; passing the refresh relation
            // name to the unit relation method would search the wrong kind of item without any
            // compile-time error.
            GetItemByNameSpecifier specifier = new GetItemByNameSpecifier(
                refreshRelationSetNode.TopologyElementNode.Identifier,
                refreshRelationSetNode.TopologyElementNode.WorkspaceHandle,
                refreshRelationName,
                context);

            IAsyncResult getRefreshRelationByNameAsyncResult = refreshRelationSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetRefreshRelationByName(specifier, asyncResult => { }, null);

            return refreshRelationSetNode.TopologyElementNode.View.ConfigurationManager.EndGetRefreshRelationByName(getRefreshRelationByNameAsyncResult);
        }

        public static GetParameterByNameResult GetParameterByName(ISetNode parameterSetNode, string parameterName, CallContext context)
        {
            // Builds the parameter lookup from the topology element's identifier and workspace
            // handle plus the given name; the result's status tells whether the name was found.
            GetParameterByNameSpecifier specifier = new GetParameterByNameSpecifier(
                parameterSetNode.TopologyElementNode.Identifier,
                parameterSetNode.TopologyElementNode.WorkspaceHandle,
                parameterName,
                context);

            IAsyncResult getParameterByNameAsyncResult = parameterSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetParameterByName(specifier, asyncResult => { }, null);

            return parameterSetNode.TopologyElementNode.View.ConfigurationManager.EndGetParameterByName(getParameterByNameAsyncResult);
        }

        /// <summary>
        /// Action lookups go through IActionSetHolder rather than ISetNode, but they reach the
        /// view's configuration manager the same way.
        /// </summary>
        public static GetActionSetResult GetActionSet(IActionSetHolder actionSetNode, CallContext context)
        {
            // Whole action set for the holder's topology element, requested without a workspace
            // handle, in the same way as the other set getters.
            GetActionSetSpecifier specifier = new GetActionSetSpecifier(
                actionSetNode.TopologyElementNode.Identifier,
                context);
            IAsyncResult getActionSetAsyncResult = actionSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetActionSet(specifier, asyncResult => { }, null);

            return actionSetNode.TopologyElementNode.View.ConfigurationManager.EndGetActionSet(getActionSetAsyncResult);
        }

        public static GetActionByNameResult GetActionByName(IActionSetHolder actionSetNode, string actionName, CallContext context)
        {
            // As with the other by-name lookups, the workspace handle from the topology element is
            // included alongside the name.
            GetActionByNameSpecifier specifier = new GetActionByNameSpecifier(
                actionSetNode.TopologyElementNode.Identifier,
                actionSetNode.TopologyElementNode.WorkspaceHandle,
                actionName,
                context);

            IAsyncResult getActionByNameAsyncResult = actionSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetActionByName(specifier, asyncResult => { }, null);

            return actionSetNode.TopologyElementNode.View.ConfigurationManager.EndGetActionByName(getActionByNameAsyncResult);
        }

        /// <summary>
        /// Like GetChildren, this goes through the node's configuration manager rather than the
        /// workspace view's configuration manager.
        /// </summary>
        public static GetChildResult GetChildByName(IConfigurationNode configurationNode, Reference reference, string browseName, CallContext callContext)
        {
            // browseName selects a child of reference in the node's workspace; a missing name is
            // reported through the result's status rather than by an exception from this method.
            GetChildByNameSpecifier specifier = new GetChildByNameSpecifier(
                reference.Identifier,
                configurationNode.WorkspaceHandle,
                browseName,
                callContext);

            IAsyncResult getChildByNameAsyncResult = configurationNode.ConfigurationManager.BeginGetChildByName(specifier, asyncResult => { }, null);

            return configurationNode.ConfigurationManager.EndGetChildByName(getChildByNameAsyncResult);
        }

        /// <summary>
        /// The specifier is keyed by the configuration manager's identifier, not by the set's own
        /// reference. The result therefore covers the whole configuration in the node's workspace,
        /// whichever set node is passed.
        /// </summary>
        public static GetCriticalParametersResult GetCriticalParameters(ISetNode parameterSetNode, CallContext context)
        {
            GetCriticalParametersSpecifier specifier = new GetCriticalParametersSpecifier(
                parameterSetNode.TopologyElementNode.View.ConfigurationManager.Identifier,
                parameterSetNode.TopologyElementNode.WorkspaceHandle,
                context);

            IAsyncResult getCriticalParametersAsyncResult = parameterSetNode.TopologyElementNode.View.ConfigurationManager.BeginGetCriticalParameters(specifier, asyncResult => { }, null);

            return parameterSetNode.TopologyElementNode.View.ConfigurationManager.EndGetCriticalParameters(getCriticalParametersAsyncResult);
        }

        public static GetParameterAncestorResult GetParameterAncestors(IConfigurationManager configurationManager,
            DdItemReferenceIdentifier ddItemReferenceIdentifier, CallContext callContext, WorkspaceHandle workspaceHandle)
        {
            // The specifier pairs the manager's own identifier with the item identifier, so the
            // same DdItemReferenceIdentifier gives ancestors as seen by whichever manager is
            // passed. Note that workspaceHandle is the last parameter here but the third
            // constructor argument.
            GetParameterAncestorSpecifier specifier = new GetParameterAncestorSpecifier(
                configurationManager.Identifier,
                ddItemReferenceIdentifier,
                workspaceHandle,
                callContext);

            IAsyncResult getParameterAncestorsAsyncResult = configurationManager.BeginGetParameterAncestor(specifier, asyncResult => { }, null);

            return configurationManager.EndGetParameterAncestor(getParameterAncestorsAsyncResult);
        }

        public static GetAttributesResult GetAttributes(IConfigurationManager configurationManager,
            Reference configurationReference, WorkspaceHandle workspaceHandle, IEnumerable<AttributeSpecifier> attributeSpecifiers, CallContext callContext)
        {
            // The caller's attributeSpecifiers sequence goes to the specifier as is; nothing here
            // checks it for null or empty.
            GetAttributesSpecifier specifier = new GetAttributesSpecifier(
                configurationReference.Identifier,
                workspaceHandle,
                attributeSpecifiers,
                callContext);

            IAsyncResult getAttributesAsyncResult = configurationManager.BeginGetAttributes(specifier, asyncResult => { }, null);

            return configurationManager.EndGetAttributes(getAttributesAsyncResult);
        }

        public static SubscribeResult SubscribeAttribute(SubscribeAttributeSpecifier attributeSpecifier,
            IConfigurationManager configurationManager)
        {
            // The caller builds the subscription specifier; this method only blocks until the
            // manager confirms the subscription. The empty callback belongs to the Begin call, not
            // to later attribute change notifications.
            IAsyncResult subscribeAsyncResult = configurationManager.BeginSubscribeAttribute(attributeSpecifier, asyncResult => { }, null);

            return configurationManager.EndSubscribeAttribute(subscribeAsyncResult);
        }

        public static SubscribeResult SubscribeCollectionChange(SubscribeCollectionChangeSpecifier collectionChangeSpecifier,
            IConfigurationManager configurationManager)
        {
            // Same blocking shape as SubscribeAttribute, for collection change subscriptions; the
            // SubscribeResult is what a later Unsubscribe call needs to identify.
            IAsyncResult subscribeCollectionChangeAsyncResult = configurationManager.BeginSubscribeCollectionChange(collectionChangeSpecifier, asyncResult => { }, null);

            return configurationManager.EndSubscribeCollectionChange(subscribeCollectionChangeAsyncResult);
        }

        public static UnsubscribeResult Unsubscribe(UnsubscribeSpecifier unsubscribeSpecifier,
            IConfigurationManager configurationManager)
        {
            // Blocks until the manager has processed the unsubscribe request and returns its
            // result, including a failed status for an unknown subscription if the manager reports
            // one.
            IAsyncResult unsubscribeAsyncResult = configurationManager.BeginUnsubscribe(unsubscribeSpecifier, asyncResult => { }, null);

            return configurationManager.EndUnsubscribe(unsubscribeAsyncResult);
        }

        public static GetWriteAsOneSetResult GetWriteAsOneSet(IConfigurationManager configurationManager, CallContext context)
        {
            // Keyed only by the manager's identifier, converted to ReferenceIdentifier, with no
            // workspace handle, so the result describes the manager as a whole rather than any
            // node.
            GetWriteAsOneSetSpecifier specifier = new GetWriteAsOneSetSpecifier(
                (ReferenceIdentifier)configurationManager.Identifier,
                context);

            IAsyncResult getWriteAsOneSetAsyncResult = configurationManager.BeginGetWriteAsOneSet(specifier, asyncResult => { }, null);

            return configurationManager.EndGetWriteAsOneSet(getWriteAsOneSetAsyncResult);
        }

        public static GetBlockByNameResult GetBlockByName(IBlockSetHolder blockSetNode, string blockName, CallContext context)
        {
            // The holder must also be an ISetNode, or this interface cast throws
            // InvalidCastException, and the topology element's identifier is converted to
            // ConfigurationReferenceIdentifier for the specifier.
            GetBlockByNameSpecifier specifier = new GetBlockByNameSpecifier(
                (ConfigurationReferenceIdentifier)((ISetNode)blockSetNode).TopologyElementNode.Identifier,
                blockName,
                context);

            IAsyncResult getBlockByNameAsyncResult = ((ISetNode)blockSetNode).TopologyElementNode.View.ConfigurationManager.BeginGetBlockByName(specifier, asyncResult => { }, null);

            return ((ISetNode)blockSetNode).TopologyElementNode.View.ConfigurationManager.EndGetBlockByName(getBlockByNameAsyncResult);
        }

        public static GetBlockSetResult GetBlockSet(IBlockSetHolder blockSetNode, CallContext context)
        {
            // Same casts as GetBlockByName; the set is requested without a workspace handle or
            // block name.
            GetBlockSetSpecifier specifier = new GetBlockSetSpecifier(
                (ConfigurationReferenceIdentifier)((ISetNode)blockSetNode).TopologyElementNode.Identifier,
                context);

            IAsyncResult getBlockSetAsyncResult = ((ISetNode)blockSetNode).TopologyElementNode.View.ConfigurationManager.BeginGetBlockSet(specifier, asyncResult => { }, null);

            return ((ISetNode)blockSetNode).TopologyElementNode.View.ConfigurationManager.EndGetBlockSet(getBlockSetAsyncResult);
        }

        public static GetDeviceIconResult GetDeviceIcon(CallContext context, IConfigurationManager configurationManager)
        {
            // The specifier holds only the call context, so the configuration manager passed in is
            // what selects the device whose icon is returned.
            GetDeviceIconSpecifier specifier = new GetDeviceIconSpecifier(
                context);

            IAsyncResult getDeviceIconAsyncResult = configurationManager.BeginGetDeviceIcon(specifier, asyncResult => { }, null);

            return configurationManager.EndGetDeviceIcon(getDeviceIconAsyncResult);
        }
    }
}

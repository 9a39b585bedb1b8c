/*
 * Exposes the configuration manager's query and write operations as Begin/End pairs in the
 * IAsyncResult pattern, each pair a thin wrapper over the class's shared BeginExecuteWithHandle
 * and EndExecute helpers. A Begin method passes along its specifier, a workspace handle, the
 * caller's callback and state, a result builder from callbackCache, the method that does the work,
 * an operation name and a short description built from the specifier. Seven operations take the
 * handle from the specifier, and the other seven look up the Device workspace handle through
 * workspaceDirector. Each End method hands the IAsyncResult back to EndExecute, typed with the
 * result type its Begin started.
 */
using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Implementation
{
    public partial class ConfigurationManager : IConfigurationManager, IDisposable
    {
        /// <summary>
        /// Starts a write of an unscaled value in the workspace named by the specifier. The caller
        /// finishes it with EndSetUnscaledValue.
        /// </summary>
        public IAsyncResult BeginSetUnscaledValue(SetValueSpecifier valueSpecifier, AsyncCallback callback, object state)
        {
            // All arguments, including the interpolated description, are evaluated before
            // BeginExecuteWithHandle is entered, so a null specifier fails here before any
            // asynchronous work starts. For a Value of 5, the description is "5, RefId [", then
            // the full string of the reference identifier, then a closing bracket.
            var result = this.BeginExecuteWithHandle<SetValueSpecifier, SetValueResult>(
                valueSpecifier,
                valueSpecifier.WorkspaceHandle,
                callback,
                state,
                this.callbackCache.BuildSetValueAltResult,
                this.SetUnscaledValue2,
                "SetUnscaledScaledValue",
                $"{valueSpecifier.Value}, RefId [{valueSpecifier.ReferenceIdentifier.ToFullString()}]");

            // The returned IAsyncResult is the token the caller must later pass to
            // EndSetUnscaledValue.
            return result;
        }

        /// <summary>
        /// Pass only the IAsyncResult returned by BeginSetUnscaledValue, because EndExecute is
        /// asked for a SetValueResult, the result type that Begin started with.
        /// </summary>
        public SetValueResult EndSetUnscaledValue(IAsyncResult asyncResult)
        {
            return this.EndExecute<SetValueResult>(asyncResult);
        }

        /// <summary>
        /// Unlike the specifier-driven operations, the parameter set is always read from the Device
        /// workspace, whatever handle the caller might hold.
        /// </summary>
        public IAsyncResult BeginGetParameterSet(GetParameterSetSpecifier parameterSetSpecifier, AsyncCallback callback, object state)
        {
            // The Device handle is looked up through workspaceDirector when this call is made, not
            // when the work later runs. The description records only the parent reference
            // identifier.
            var result = this.BeginExecuteWithHandle<GetParameterSetSpecifier, GetParameterSetResult>(
                parameterSetSpecifier,
                this.workspaceDirector.GetWorkspaceHandle(Interfaces.WorkspaceIdentifier.WorkspaceId.Device),
                callback,
                state,
                this.callbackCache.BuildGetParameterSetResult,
                this.GetParameterSet,
                "GetParameterSet",
                $"Parent [{parameterSetSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        /// <summary>
        /// Ends a GetParameterSet operation and must be paired with the IAsyncResult from
        /// BeginGetParameterSet.
        /// </summary>
        public GetParameterSetResult EndGetParameterSet(IAsyncResult paramAsyncResult)
        {
            return this.EndExecute<GetParameterSetResult>(paramAsyncResult);
        }

        /// <summary>
        /// Reads the reference array set beneath the parent in the Device workspace, following the
        /// same pattern as BeginGetParameterSet with its own builder and worker.
        /// </summary>
        public IAsyncResult BeginGetReferenceArraySet(GetReferenceArraySetSpecifier referenceArraySetSpecifier, AsyncCallback callback, object state)
        {
            var result = this.BeginExecuteWithHandle<GetReferenceArraySetSpecifier, GetReferenceArraySetResult>(
                referenceArraySetSpecifier,
                this.workspaceDirector.GetWorkspaceHandle(Interfaces.WorkspaceIdentifier.WorkspaceId.Device),
                callback,
                state,
                this.callbackCache.BuildGetReferenceArraySetResult,
                this.GetReferenceArraySet,
                "GetReferenceArraySet",
                $"Parent [{referenceArraySetSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetReferenceArraySetResult EndGetReferenceArraySet(IAsyncResult referenceArrayAsyncResult)
        {
            return this.EndExecute<GetReferenceArraySetResult>(referenceArrayAsyncResult);
        }

        /// <summary>
        /// Follows the same Device-workspace pattern for collection sets, with
        /// BuildGetCollectionSetResult and GetCollectionSet supplied as the builder and worker.
        /// </summary>
        public IAsyncResult BeginGetCollectionSet(GetCollectionSetSpecifier collectionSetSpecifier, AsyncCallback callback, object state)
        {
            var result = this.BeginExecuteWithHandle<GetCollectionSetSpecifier, GetCollectionSetResult>(
                collectionSetSpecifier,
                this.workspaceDirector.GetWorkspaceHandle(Interfaces.WorkspaceIdentifier.WorkspaceId.Device),
                callback,
                state,
                this.callbackCache.BuildGetCollectionSetResult,
                this.GetCollectionSet,
                "GetCollectionSet",
                $"Parent [{collectionSetSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetCollectionSetResult EndGetCollectionSet(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetCollectionSetResult>(asyncResult);
        }

        /// <summary>
        /// Gets one child of a DD item by position, using the workspace handle the specifier
        /// carries.
        /// </summary>
        public IAsyncResult BeginGetChildByIndex(GetChildByIndexSpecifier childByIndexSpecifier, AsyncCallback callback, object state)
        {
            // The description puts the index first and the item's reference identifier after it.
            // Index 3 gives "3, RefId[", then the identifier's full string, then "]", with no
            // space before the bracket.
            var result = this.BeginExecuteWithHandle<GetChildByIndexSpecifier, GetChildResult>(
                childByIndexSpecifier,
                childByIndexSpecifier.WorkspaceHandle,
                callback,
                state,
                this.callbackCache.BuildGetChildSecondResult,
                this.GetChildByIndex,
                "GetChildByIndex",
                $"{childByIndexSpecifier.Index}, RefId[{childByIndexSpecifier.DdItemReferenceIdentifier.ToFullString()}]");

            return result;
        }

        /// <summary>
        /// Returns the GetChildResult for a BeginGetChildByIndex call.
        /// </summary>
        public GetChildResult EndGetChildByIndex(IAsyncResult paramAsyncResult)
        {
            return this.EndExecute<GetChildResult>(paramAsyncResult);
        }

        /// <summary>
        /// Starts gathering the critical parameters under the parent reference identifier, in the
        /// specifier's workspace.
        /// </summary>
        public IAsyncResult BeginGetCriticalParameters(
            GetCriticalParametersSpecifier criticalParameterSpecifier,
            AsyncCallback callback,
            object state)
        {
            // The builder from callbackCache and GetCriticalParameters are passed as delegates, so
            // neither runs here, and BeginExecuteWithHandle decides when they are invoked.
            var result = this.BeginExecuteWithHandle<GetCriticalParametersSpecifier, GetCriticalParametersResult>(
                criticalParameterSpecifier,
                criticalParameterSpecifier.WorkspaceHandle,
                callback,
                state,
                this.callbackCache.BuildGetCriticalParametersResult,
                this.GetCriticalParameters,
                "GetCriticialParameters",
                $"Parent [{criticalParameterSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetCriticalParametersResult EndGetCriticalParameters(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetCriticalParametersResult>(asyncResult);
        }

        /// <summary>
        /// Looks up the ancestor of the DD item named in the specifier, within the specifier's
        /// workspace. Only that item's reference identifier goes into the description.
        /// </summary>
        public IAsyncResult BeginGetParameterAncestor(GetParameterAncestorSpecifier parameterAncestorSpecifier, AsyncCallback callback, object state)
        {
            var result = this.BeginExecuteWithHandle<GetParameterAncestorSpecifier, GetParameterAncestorResult>(
                parameterAncestorSpecifier,
                parameterAncestorSpecifier.WorkspaceHandle,
                callback,
                state,
                this.callbackCache.BuildGetParameterAncestorResult,
                this.GetParameterAncestor,
                "GetParameterAncestor",
                $"RefId [{parameterAncestorSpecifier.DdItemReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetParameterAncestorResult EndGetParameterAncestor(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetParameterAncestorResult>(asyncResult);
        }

        /// <summary>
        /// Finds a reference array by name under a parent, using the workspace handle in the
        /// specifier.
        /// </summary>
        public IAsyncResult BeginGetReferenceArrayByName(GetReferenceArrayByNameSpecifier referenceArrayByNameSpecifier, AsyncCallback callback, object state)
        {
            // The description pairs the name with the parent. A name of Arr gives "Arr, Parent [",
            // then the parent's full string, then "]".
            var result = this.BeginExecuteWithHandle<GetReferenceArrayByNameSpecifier, GetReferenceArrayByNameResult>(
                referenceArrayByNameSpecifier,
                referenceArrayByNameSpecifier.WorkspaceHandle,
                callback,
                state,
                this.callbackCache.BuildGetReferenceArrayByNameResult,
                this.GetReferenceArrayByName,
                "GetReferenceArrayByName",
                $"{referenceArrayByNameSpecifier.ReferenceArrayName}, Parent [{referenceArrayByNameSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetReferenceArrayByNameResult EndGetReferenceArrayByName(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetReferenceArrayByNameResult>(asyncResult);
        }

        /// <summary>
        /// Has the same shape as BeginGetReferenceArrayByName, but looks up a parameter by name,
        /// and ParameterName leads the description.
        /// </summary>
        public IAsyncResult BeginGetParameterByName(GetParameterByNameSpecifier parameterByNameSpecifier, AsyncCallback callback, object state)
        {
            var result = this.BeginExecuteWithHandle<GetParameterByNameSpecifier, GetParameterByNameResult>(
                parameterByNameSpecifier,
                parameterByNameSpecifier.WorkspaceHandle,
                callback,
                state,
                this.callbackCache.BuildGetParameterByNameResult,
                this.GetParameterByName,
                "GetParameterByName",
                $"{parameterByNameSpecifier.ParameterName}, Parent [{parameterByNameSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetParameterByNameResult EndGetParameterByName(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetParameterByNameResult>(asyncResult);
        }

        /// <summary>
        /// Looks up a top-level menu by name under a parent. The handle used comes from
        /// workspaceDirector for the Device workspace, not from the specifier.
        /// </summary>
        public IAsyncResult BeginGetTopLevelMenuByName(GetTopLevelMenuByNameSpecifier topLevelMenuByNameSpecifier, AsyncCallback callback, object state)
        {
            var result = this.BeginExecuteWithHandle<GetTopLevelMenuByNameSpecifier, GetTopLevelMenuByNameResult>(
                topLevelMenuByNameSpecifier,
                this.workspaceDirector.GetWorkspaceHandle(Interfaces.WorkspaceIdentifier.WorkspaceId.Device),
                callback,
                state,
                this.callbackCache.BuildGetTopLevelMenuByNameResult,
                this.GetTopLevelMenuByName,
                "GetTopLevelMenuByName",
                $"{topLevelMenuByNameSpecifier.TopLevelMenuName}, Parent [{topLevelMenuByNameSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetTopLevelMenuByNameResult EndGetTopLevelMenuByName(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetTopLevelMenuByNameResult>(asyncResult);
        }

        /// <summary>
        /// Reads the write-as-one set under the parent from the Device workspace, with its own
        /// builder and worker from callbackCache and this class.
        /// </summary>
        public IAsyncResult BeginGetWriteAsOneSet(GetWriteAsOneSetSpecifier writeAsOneSetSpecifier, AsyncCallback callback, object state)
        {
            var result = this.BeginExecuteWithHandle<GetWriteAsOneSetSpecifier, GetWriteAsOneSetResult>(
                writeAsOneSetSpecifier,
                this.workspaceDirector.GetWorkspaceHandle(Interfaces.WorkspaceIdentifier.WorkspaceId.Device),
                callback,
                state,
                this.callbackCache.BuildGetWriteAsOneSetResult,
                this.GetWriteAsOneSet,
                "GetWriteAsOneSet",
                $"Parent [{writeAsOneSetSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetWriteAsOneSetResult EndGetWriteAsOneSet(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetWriteAsOneSetResult>(asyncResult);
        }

        /// <summary>
        /// Reads the DD template set under the parent from the Device workspace.
        /// </summary>
        public IAsyncResult BeginGetDdTemplateSet(GetDdTemplateSetSpecifier templateSetSpecifier, AsyncCallback callback, object state)
        {
            var result = this.BeginExecuteWithHandle<GetDdTemplateSetSpecifier, GetDdTemplateSetResult>(
                templateSetSpecifier,
                this.workspaceDirector.GetWorkspaceHandle(Interfaces.WorkspaceIdentifier.WorkspaceId.Device),
                callback,
                state,
                this.callbackCache.BuildGetDdTemplateSetResult,
                this.GetDdTemplateSet,
                "GetDdTemplateSet",
                $"Parent [{templateSetSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetDdTemplateSetResult EndGetDdTemplateSet(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetDdTemplateSetResult>(asyncResult);
        }

        /// <summary>
        /// Reads the action set under the parent from the Device workspace, with HandleGetActionSet
        /// passed as the worker.
        /// </summary>
        public IAsyncResult BeginGetActionSet(GetActionSetSpecifier actionSetSpecifier, AsyncCallback callback, object state)
        {
            var result = this.BeginExecuteWithHandle<GetActionSetSpecifier, GetActionSetResult>(
                actionSetSpecifier,
                this.workspaceDirector.GetWorkspaceHandle(Interfaces.WorkspaceIdentifier.WorkspaceId.Device),
                callback,
                state,
                this.callbackCache.BuildGetActionSetResult,
                this.HandleGetActionSet,
                "GetActionSet",
                $"Parent [{actionSetSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        public GetActionSetResult EndGetActionSet(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetActionSetResult>(asyncResult);
        }

        /// <summary>
        /// Finds an action by its symbol name under a parent, in the workspace whose handle the
        /// specifier carries.
        /// </summary>
        public IAsyncResult BeginGetActionByName(GetActionByNameSpecifier actionByNameSpecifier, AsyncCallback callback, object state)
        {
            // ActionSymbolName leads the description, and HandleGetActionByName is the worker
            // passed as a delegate.
            var result = this.BeginExecuteWithHandle<GetActionByNameSpecifier, GetActionByNameResult>(
                actionByNameSpecifier,
                actionByNameSpecifier.WorkspaceHandle,
                callback,
                state,
                this.callbackCache.BuildGetActionByNameResult,
                this.HandleGetActionByName,
                "GetActionByName",
                $"{actionByNameSpecifier.ActionSymbolName}, Parent [{actionByNameSpecifier.ParentReferenceIdentifier.ToFullString()}]");

            return result;
        }

        /// <summary>
        /// Finishes a BeginGetActionByName call by asking EndExecute for a GetActionByNameResult.
        /// </summary>
        public GetActionByNameResult EndGetActionByName(IAsyncResult asyncResult)
        {
            return this.EndExecute<GetActionByNameResult>(asyncResult);
        }
    }
}

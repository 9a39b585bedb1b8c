/*
 * Exposes the manager's asynchronous request operations as Begin/End pairs in the IAsyncResult
 * pattern. Each Begin method picks a workspace, either a fixed Device or Edit handle from
 * workspaceDirector or the handle carried by the specifier. It then passes the specifier,
 * callback, state, a result builder, a handler, an operation name and a detail string to
 * BeginExecuteWithHandle or BeginExecuteInWorkspace. Each End method hands the token to
 * EndExecute, typed with the result class that belongs to that operation, so every End call pairs
 * with the Begin of the same name. CreateView separately turns a transfer end point into a view
 * object for its system id.
 */
using System;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Implementation;

public partial class ConfigurationManager : IConfigurationManager, IDisposable
{
    /// <summary>
    /// Maps the end point's ViewEnum to a view for its SystemId. For example, ViewEnum.Historic
    /// with system id S yields new HistoryView(S). Any other enum value reaches the default branch,
    /// and the method returns null rather than throwing, so callers must handle a null view.
    /// </summary>
    private IView CreateView(TransferConfigEndPoint endPoint)
    {
        // Starting at null is what makes an unmatched ViewEnum produce a null return.
        IView view = null;
        switch (endPoint.ViewEnum)
        {
            case ViewEnum.Template:
                view = new TemplatesCurrentView(endPoint.SystemId);
                break;
            case ViewEnum.Online:
                view = new DeviceOnlineView(endPoint.SystemId);
                break;
            case ViewEnum.Offline:
                view = new DeviceOfflineView(endPoint.SystemId);
                break;
            case ViewEnum.Historic:
                view = new HistoryView(endPoint.SystemId);
                break;
            default:
                break;
        }
        return view;
    }

    /// <summary>
    /// Completes a transfer-config request by having EndExecute produce a TransferConfigResult from
    /// the token.
    /// </summary>
    public TransferConfigResult EndTransferConfig(IAsyncResult ar)
    {
        return EndExecute<TransferConfigResult>(ar);
    }

    public IAsyncResult BeginGetModifiedVarList(GetModifiedVarListSpecifier unusedSpecifier, AsyncCallback callback, object state)
    {
        // The specifier is not consulted here; the request always runs against the Edit workspace
        // handle, never a caller-chosen one.
        return BeginExecuteWithHandle(unusedSpecifier, workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Edit),
            callback, state, callbackCache.BuildGetModifiedVarListResult, HandleGetModifiedVarList, "GetModifiedVarList", string.Empty);
    }

    /// <summary>
    /// Ends a modified-variable-list request, which was run against the Edit workspace handle.
    /// </summary>
    public GetModifiedVarListResult EndGetModifiedVarList(IAsyncResult asyncResult)
    {
        return EndExecute<GetModifiedVarListResult>(asyncResult);
    }

    /// <summary>
    /// Scan progress is always read through the Device workspace handle. The specifier is forwarded
    /// but does not choose the workspace, and the detail string is empty.
    /// </summary>
    public IAsyncResult BeginGetScanDeviceProgress(GetScanDeviceProgressSpecifier unusedSpecifier, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(unusedSpecifier, workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device),
            callback, state, callbackCache.BuildGetScanDeviceProgressResult, HandleGetScanDeviceProgress, "GetScanDeviceProgress", string.Empty);
    }

    public GetScanDeviceProgressResult EndGetScanDeviceProgress(IAsyncResult asyncResult)
    {
        return EndExecute<GetScanDeviceProgressResult>(asyncResult);
    }

    /// <summary>
    /// Unlike the handle-based calls, this resolves a workspace object from the handle inside the
    /// specifier. It then supplies a begin/end pair, BeginSendCommRequest and EndSendCommRequest,
    /// instead of a single handler, so the inner step is itself asynchronous. The payload's full
    /// string becomes the detail text.
    /// </summary>
    public IAsyncResult BeginSendRequest(SendCommRequestSpecifier commRequestSpecifier, AsyncCallback callback, object state)
    {
        return BeginExecuteInWorkspace(commRequestSpecifier, workspaceDirector.GetWorkspace(commRequestSpecifier.WorkspaceHandle),
            callback, state, callbackCache.BuildSendCommRequestResult, BeginSendCommRequest, EndSendCommRequest, "SendRequest", $"{commRequestSpecifier.SendRequestPayload.ToFullString()}");
    }

    /// <summary>
    /// Pairs only with BeginSendRequest, whose builder produces a SendCommRequestResult.
    /// </summary>
    public SendCommRequestResult EndSendRequest(IAsyncResult ar)
    {
        return EndExecute<SendCommRequestResult>(ar);
    }

    /// <summary>
    /// The raw variant resolves its workspace the same way. It uses CreateSendRequestResult as its
    /// builder and the generic EndExecute as its inner end step, so its result type is
    /// SendRequestResult, not SendCommRequestResult.
    /// </summary>
    public IAsyncResult BeginSendRawRequest(SendRawCommRequestSpecifier requestSpecifier, AsyncCallback callback, object state)
    {
        return BeginExecuteInWorkspace(requestSpecifier, workspaceDirector.GetWorkspace(requestSpecifier.WorkspaceHandle),
            callback, state, CreateSendRequestResult, BeginSendRawCommRequest, EndExecute, "SendRawRequest", $"{requestSpecifier.Request.ToFullString()}");
    }

    /// <summary>
    /// Must receive the token from BeginSendRawRequest, because it expects a SendRequestResult.
    /// </summary>
    public SendRequestResult EndSendRawRequest(IAsyncResult ar)
    {
        return EndExecute<SendRequestResult>(ar);
    }

    /// <summary>
    /// Relation-set queries always use the Device workspace handle. The detail text names only the
    /// parent, for example "Parent [P]" for parent identifier P.
    /// </summary>
    public IAsyncResult BeginGetUnitRelationSet(GetUnitRelationSetSpecifier sp, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(sp, workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device),
            callback, state, callbackCache.BuildGetUnitRelationSetResult, HandleGetUnitRelationSet, "GetUnitRelationSet", string.Format("Parent [{0}]", sp.ParentReferenceIdentifier));
    }

    public GetUnitRelationSetResult EndGetUnitRelationSet(IAsyncResult asyncResult)
    {
        return EndExecute<GetUnitRelationSetResult>(asyncResult);
    }

    /// <summary>
    /// Same shape as the unit relation-set query, but with the refresh builder and handler, and
    /// still bound to the Device workspace.
    /// </summary>
    public IAsyncResult BeginGetRefreshRelationSet(GetRefreshRelationSetSpecifier sp, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(sp, workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device),
            callback, state, callbackCache.BuildGetRefreshRelationSetResult, HandleGetRefreshRelationSet, "GetRefreshRelationSet", string.Format("Parent [{0}]", sp.ParentReferenceIdentifier));
    }

    public GetRefreshRelationSetResult EndGetRefreshRelationSet(IAsyncResult asyncResult)
    {
        return EndExecute<GetRefreshRelationSetResult>(asyncResult);
    }

    /// <summary>
    /// By-name lookups take the workspace handle from the specifier, so they can target any
    /// workspace. The detail text records the item name, the parent's full string and that handle's
    /// WorkspaceId.
    /// </summary>
    public IAsyncResult BeginGetUnitRelationByName(GetItemByNameSpecifier unitRelationByNameSpecifier, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(unitRelationByNameSpecifier, unitRelationByNameSpecifier.WorkspaceHandle,
            callback, state, callbackCache.GetItemByName, HandleGetUnitRelationByName, "GetUnitRelationByName", string.Format("Name [{0}], Parent [{1}], {2}",
                unitRelationByNameSpecifier.ItemName, unitRelationByNameSpecifier.ParentReferenceIdentifier.ToFullString(),
                unitRelationByNameSpecifier.WorkspaceHandle.WorkspaceId));
    }

    public GetItemByNameResult EndGetUnitRelationByName(IAsyncResult asyncResult)
    {
        return EndExecute<GetItemByNameResult>(asyncResult);
    }

    /// <summary>
    /// Differs from the unit-relation lookup only in its handler and in using
    /// callbackCache.GetItemByNameOrDefault rather than GetItemByName as the builder. Both End
    /// methods return GetItemByNameResult.
    /// </summary>
    public IAsyncResult BeginGetRefreshRelationByName(GetItemByNameSpecifier refreshRelationByNameSpecifier, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(refreshRelationByNameSpecifier, refreshRelationByNameSpecifier.WorkspaceHandle,
            callback, state, callbackCache.GetItemByNameOrDefault, HandleGetRefreshRelationByName, "GetRefreshRelationByName", string.Format("Name [{0}], Parent [{1}], {2}",
                refreshRelationByNameSpecifier.ItemName, refreshRelationByNameSpecifier.ParentReferenceIdentifier.ToFullString(),
                refreshRelationByNameSpecifier.WorkspaceHandle.WorkspaceId));
    }

    public GetItemByNameResult EndGetRefreshRelationByName(IAsyncResult asyncResult)
    {
        return EndExecute<GetItemByNameResult>(asyncResult);
    }

    /// <summary>
    /// The icon request is fixed to the Device workspace handle and logs no detail.
    /// </summary>
    public IAsyncResult BeginGetDeviceIcon(GetDeviceIconSpecifier spec, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(spec, workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device),
            callback, state, callbackCache.GetDeviceIcon, HandleGetDeviceIcon, "GetDeviceIcon", string.Empty);
    }

    public GetDeviceIconResult EndGetDeviceIcon(IAsyncResult asyncResult)
    {
        return EndExecute<GetDeviceIconResult>(asyncResult);
    }

    /// <summary>
    /// Pausing polling builds its result with a lambda that passes the value supplied by the
    /// execution helper straight to the PausePollingResult constructor, instead of using a
    /// callbackCache builder.
    /// </summary>
    public IAsyncResult BeginPausePolling(PausePollingSpecifier spec, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(spec, workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device),
            callback, state, f => new PausePollingResult(f), HandlePausePolling, "PausePolling", string.Empty);
    }

    public PausePollingResult EndPausePolling(IAsyncResult asyncResult)
    {
        return EndExecute<PausePollingResult>(asyncResult);
    }

    /// <summary>
    /// Mirrors pausing on the Device workspace, with ResumePollingResult built the same direct way.
    /// </summary>
    public IAsyncResult BeginResumePolling(ResumePollingSpecifier spec, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(spec, workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device),
            callback, state, f => new ResumePollingResult(f), HandleResumePolling, "ResumePolling", string.Empty);
    }

    public ResumePollingResult EndResumePolling(IAsyncResult asyncResult)
    {
        return EndExecute<ResumePollingResult>(asyncResult);
    }

    /// <summary>
    /// Cache invalidation also targets the Device workspace handle and wraps the helper's value in
    /// an InvalidateParameterCacheResult.
    /// </summary>
    public IAsyncResult BeginInvalidateParameterCache(InvalidateParameterCacheSpecifier spec, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(spec, workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device), callback,
            state, f => new InvalidateParameterCacheResult(f), HandleInvalidateParameterCache, "InvalidateParameterCache", string.Empty);
    }

    public InvalidateParameterCacheResult EndInvalidateParameterCache(IAsyncResult asyncResult)
    {
        return EndExecute<InvalidateParameterCacheResult>(asyncResult);
    }

    /// <summary>
    /// Moniker translation uses the specifier's own workspace handle. The detail text records the
    /// moniker, the parent's full string and the WorkspaceId, matching the by-name lookups.
    /// </summary>
    public IAsyncResult BeginTranslateMoniker(TranslateMonikerSpecifier translateMonikerSpecifier, AsyncCallback callback, object state)
    {
        return BeginExecuteWithHandle(translateMonikerSpecifier, translateMonikerSpecifier.WorkspaceHandle,
            callback, state, callbackCache.TranslateMoniker, HandleTranslateMoniker, "TranslateMoniker", string.Format("Moniker [{0}], Parent [{1}], {2}",
                translateMonikerSpecifier.Moniker, translateMonikerSpecifier.ParentReferenceIdentifier.ToFullString(),
                translateMonikerSpecifier.WorkspaceHandle.WorkspaceId));
    }

    /// <summary>
    /// Completes a moniker translation started by BeginTranslateMoniker, typed as
    /// TranslateMonikerResult.
    /// </summary>
    public TranslateMonikerResult EndTranslateMoniker(IAsyncResult asyncResult)
    {
        return EndExecute<TranslateMonikerResult>(asyncResult);
    }
}

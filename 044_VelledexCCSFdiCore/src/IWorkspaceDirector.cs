/*
 * Coordinates the workspaces of one view. It registers and removes them by handle, reads and
 * writes unscaled values, commits or discards changes, sends requests, scans the device and locks
 * communication. Asynchronous calls use Begin/End pairs, each End taking the IAsyncResult from its
 * Begin. Its SubscriptionManager is settable, so it can be supplied after construction.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Data.ValueData;

namespace Velledex.CCS.Fdi.Core
{
    public interface IWorkspaceDirector : IDisposable
    {
        IView View
        { get; }

        ISubscriptionManager SubscriptionManager { get; set; }
        
        IAsyncResult BeginGetUnscaledValue(GetValueSpecifier getValueSpecifier, CallHandleContext context, AsyncCallback callback, object state);
        Value EndGetUnscaledValue(IAsyncResult asyncResult);

        WorkspaceHandle GetWorkspaceHandle(WorkspaceId workspaceId);

        SetValueResult SetUnscaledValue(SetValueSpecifier setValueSpecifier, CallHandleContext context);

        CommitChangesResult CommitChanges(CallHandleContext context);

        DiscardChangesResult DiscardChanges(CallHandleContext context);

        GetValueAttributesResult GetValueAttributes(GetValueAttributesSpecifier valueAttributesSpecifier, CallHandleContext context);

        IWorkspace GetWorkspace(WorkspaceHandle workspaceHandle);
        ICallContextManager CallContextManager { get; }
        IConfigActivityManager ConfigActivityManager { get; }
        /// <summary>
        /// Registers a workspace under its id and returns the handle that GetWorkspace and
        /// RemoveWorkspace then take.
        /// </summary>
        WorkspaceHandle AddWorkspaces(Tuple<WorkspaceId, IWorkspace> workspaceIdAndWorkspaceTuple);
        void RemoveWorkspace(WorkspaceHandle workspaceHandle);
        uint GetActualListCount(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context);
        /// <summary>
        /// Locking and unlocking are separate calls, each returning a Status for the caller to
        /// check.
        /// </summary>
        Status LockCommunication(CallHandleContext context);
        Status UnlockCommunication(CallHandleContext context);
        GetModifiedVarListResult GetModifiedVarList(CallHandleContext context);
        void InvalidateParameterCache(CallHandleContext context);
        IAsyncResult BeginSendRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, Object state);
        SendCommRequestResult EndSendRequest(IAsyncResult ar);
        IAsyncResult BeginSendRawRequest(RequestBase request, CallHandleContext context, AsyncCallback callback, object state);
        SendRequestResult EndSendRawRequest(IAsyncResult ar);
        /// <summary>
        /// Unlike IScannable.BeginScanDevice, this takes no system id or reference list, only a
        /// specifier and context. It ends in a ScanDeviceResult rather than a source-value result.
        /// </summary>
        IAsyncResult BeginScanDevice(ScanDeviceSpecifier spec, CallHandleContext context, AsyncCallback callback, object state);
        ScanDeviceResult EndScanDevice(IAsyncResult asyncResult);
        GetScanDeviceProgressResult GetScanDeviceProgress(CallHandleContext context);
        bool IsCccCurrent(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId);
        /// <summary>
        /// Gives the counter as a ParameterValue, whereas IOnlineDataSource.ReadConfigChangeCounter
        /// gives a uint.
        /// </summary>
        bool ReadConfigChangeCounter(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId, out ParameterValue paramValue);
        bool GetConfigChangeCounterRefIds(CallHandleContext context, List<IdedValueItemReferenceIdentifier> refIds, out List<IdedValueItemReferenceIdentifier> cccRefIds);
    }
}

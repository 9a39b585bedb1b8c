/*
 * Declares the asynchronous operations of a device action manager: invoking actions on a node or
 * by ActionId, starting the manager, scanning devices and transferring configuration, plus checks
 * for running actions. Each operation is a Begin/End pair, and the IAsyncResult returned by Begin
 * is passed to the matching End to get its result.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using System;

/// <summary>
/// Manages the actions executed on devices.
/// </summary>
public interface IActionManager : IActionResponseHandler
{
    IAsyncResult BeginInvokeNodeAction(INode node, ActionRequest4 request, AsyncCallback callback, object state);

    ActionStatusSnapshot EndInvokeNodeAction(IAsyncResult asyncResult);

    /// <summary>
    /// Identifies the action by ActionId rather than by node, and EndInvokeAction yields an
    /// ActionStatusHolder rather than a snapshot.
    /// </summary>
    IAsyncResult BeginInvokeAction(ActionId actionId, CallContext context, AsyncCallback callback, object state);

    ActionStatusHolder EndInvokeAction(IAsyncResult asyncResult);

    bool IsActionRunning(ActionId actionId);

    bool HasRunningActions();

    IAsyncResult BeginStartManager(AsyncCallback callback, object state);

    Status EndStartManager(IAsyncResult asyncResult);

    IAsyncResult BeginScanDevice(SystemId systemId, CallContext context, AsyncCallback callback, object state);

    Status EndScanDevice(IAsyncResult asyncResult);

    /// <summary>
    /// Takes an explicit ActionDispatcher and ScanDeviceSpecifier, and EndScan returns a
    /// ScanDeviceResult rather than the Status from EndScanDevice.
    /// </summary>
    IAsyncResult BeginScan(ActionDispatcher dispatcher, ScanDeviceSpecifier specifier, AsyncCallback callback, object state);

    ScanDeviceResult EndScan(IAsyncResult asyncResult);

    IAsyncResult BeginTransferConfig(IAccessControlNode node, string systemId, CallContext context, AsyncCallback callback, object state);

    CommitViewState EndTransferConfig(IAsyncResult asyncResult);

    /// <summary>
    /// Takes an IConfigTransfer and a specifier instead of a node, string system id and call
    /// context.
    /// </summary>
    IAsyncResult BeginTransferConfigSpecified(IConfigTransfer node, Velledex.CCS.InformationModel.Interfaces.Specifiers.TransferConfigSpecifier specifier, AsyncCallback callback, object state);

    Velledex.CCS.InformationModel.Interfaces.Results.TransferConfigResult EndTransferConfigSpecified(IAsyncResult asyncResult);
}

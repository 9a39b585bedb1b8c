/*
 * Sends a raw request to a device as an asynchronous activity. Invoke resolves the target node,
 * requires it to be a DeviceOnlineViewNode, obtains the device workspace handle from that node's
 * configuration manager, wraps the specifier's request with it and calls BeginSendRawRequest with
 * SendRequestCallback as the completion handler. The callback starts from a result that identifies
 * the view node, adds the response only on success, takes the status from the request result or
 * from a caught exception, then publishes the result and completes the activity. A failure inside
 * Invoke completes the activity at once, with neither node nor response in the result. The view
 * node field links Invoke to the callback.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using SendRequestResult = Velledex.CCS.Communication.Interfaces.SendRequestResult;

#endregion

/// <summary>
///     This activity SendRequestActivity() to read or write bytes from or to a device.
/// </summary>
public class SendRawRequestActivity : NodeActivityBase
{
    private readonly IAddressSpace _addressSpace;
    private readonly ILogger _logger;
    /// <summary>
    /// Assigned only in Invoke and read in SendRequestCallback to end the request and fill the
    /// result's node fields.
    /// </summary>
    private DeviceOnlineViewNode _viewNode;

    /// <summary>
    /// Typed view of the base Specifier. The getter yields null if the stored specifier is not a
    /// SendRawRequestSpecifier.
    /// </summary>
    private SendRawRequestSpecifier RawRequestSpecifier
    {
        get => Specifier as SendRawRequestSpecifier;
        set => SetNodeSpecifier(value);
    }

    /// <summary>
    ///     The constructor of SendRequestActivity.
    /// </summary>
    /// <param name="addressSpace">IAddressSpace that is executing this activity.</param>
    /// <param name="specifier">Parameters for a physical layer request.</param>
    /// <param name="asyncResult">The async result handed to the activity base.</param>
    /// <param name="logger">The ILogger.</param>
    public SendRawRequestActivity(
        IAddressSpace addressSpace,
        SendRawRequestSpecifier specifier,
        IAsyncResult asyncResult,
        ILogger logger) : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        _addressSpace = addressSpace;
        _logger = logger;
        // Stored so Invoke can read the node path and the request after the base constructor has
        // taken only the Id and CallContext.
        RawRequestSpecifier = specifier;
    }

    /// <summary>
    ///     Executes the activity that invokes the underlying model provider.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            INode node = _addressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);
            _viewNode = node as DeviceOnlineViewNode;

            // Only a DeviceOnlineViewNode provides the configuration manager and the raw-request
            // calls. Any other node type, or a null node, leads to OperationNotSupported through
            // the catch block.
            if (_viewNode == null)
            {
                throw new StatusException(
                    new Status(StatusCodes.InformationModelStatus.OperationNotSupported),
                    $"Fail to retrieve Send Request View node from address space with node relative path: {RawRequestSpecifier.NodeRelativePath}.  This might not be supported on this node.");
            }

            // The configuration manager is reached through IViewNode. The request runs against the
            // device workspace.
            WorkspaceHandle workspaceHandle = _viewNode.ConfigurationManager.GetWorkspaceHandle(WorkspaceId.Device);
            // No node path is included because the call is made directly on the view node. The
            // request itself comes unchanged from the caller's specifier.
            SendRawCommRequestSpecifier sendRawRequestSpecifier = new SendRawCommRequestSpecifier(RawRequestSpecifier.Request, workspaceHandle, RawRequestSpecifier.CallContext);

            // No result is produced here. SendRequestCallback builds it when the view node invokes
            // the callback.
            _viewNode.BeginSendRawRequest(sendRawRequestSpecifier, SendRequestCallback, null);
        }
        catch (Exception e)
        {
            // This generic status covers exceptions that are not a StatusException; a
            // StatusException supplies its own status.
            var errorStatus = new Status(StatusCodes.InformationModelStatus.BadOperationEventNotAborted);
            if (e is StatusException statusException)
            {
                errorStatus = statusException.Status;
            }

            // Both the node and the response are null on this path, because the failure may have
            // happened before the view node was resolved.
            Result = new SendRawRequestResult(Target, errorStatus, null, null);
            var entry = new LogEntry("Unhandled exception occurred while executing SendRawRequest Activity",
                                     new List<string> {"General", "Information Model"},
                                     null,
                                     TraceEventType.Error);
            entry.ExtendedProperties.Add("Activity", this);
            entry.ExtendedProperties.Add("Exception", e);
            _logger.Log(entry);
            // Completes the activity here, because this path ends without the callback.
            RaiseCompleted();
        }
    }

    /// <summary>
    /// Completion handler for BeginSendRawRequest. It assigns Result and calls RaiseCompleted on
    /// every path.
    /// </summary>
    private void SendRequestCallback(IAsyncResult ar)
    {
        // The initial status given here is replaced on every path below, either from the request
        // result or in the catch block.
        SendRawRequestResult sendRawRequestResult = new SendRawRequestResult(Target, new Status(null, 0, true),
                                                                             new Node
                                                                             {
                                                                                 NodeId = _viewNode.NodeId,
                                                                                 BrowseName = _viewNode.BrowseName,
                                                                                 BrowsePath = _viewNode.BrowsePath,
                                                                                 TypeDefinition = _viewNode.TypeDefinition
                                                                             }, null);
        try
        {
            SendRequestResult requestResult = _viewNode.EndSendRawRequest(ar);

            // The response is copied only on success, so a failed request leaves Response null.
            if (requestResult.Status.IsSuccessful)
            {
                sendRawRequestResult.Response = requestResult.Response;
            }

            // The status is copied on success and on failure alike, so the caller sees the
            // communication layer's own failure status.
            sendRawRequestResult.Status = requestResult.Status;
        }
        catch (Exception e)
        {
            // Any exception from EndSendRawRequest, or from reading its result, gets this generic
            // status unless it is a StatusException.
            Status errorStatus = new Status(StatusCodes.InformationModelStatus.BadOperationEventNotAborted);

            if (e is StatusException statusException)
            {
                errorStatus = statusException.Status;
            }

            sendRawRequestResult.Status = errorStatus;

            var entry = new LogEntry("Unhandled exception occurred while executing SendRawRequest activity.",
                                     new List<string> {"General", "Information Model"},
                                     null,
                                     TraceEventType.Error);
            entry.ExtendedProperties.Add("Activity", this);
            entry.ExtendedProperties.Add("Exception", e);
            _logger.Log(entry);
        }

        // Assigned once after the try/catch so both outcomes publish the same object with the
        // node's identity, and only then is completion raised.
        Result = sendRawRequestResult;
        RaiseCompleted();
    }
}

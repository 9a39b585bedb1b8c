/*
 * Runs a send request against a device online view node as a chain of asynchronous steps. Invoke
 * finds the node by its relative path and starts the send. SendRequestCallback then either
 * finishes with the communication status or starts resolving browse paths for the reply
 * parameters. ResolveOverlappedPathCallBack pairs each reply value with its path. The node found
 * by Invoke is kept in a field for both callbacks, and the comm result reaches the last step as
 * async state. Whichever step ends the chain sets Result and then calls RaiseCompleted, on success
 * and failure alike.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DdItemReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier.DdItemReferenceIdentifier;
using InformationModelStatus = Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus;
using Node = Velledex.CCS.InformationModel.Data.Node;
using WorkspaceHandle = Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle;
using WorkspaceId = Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId;

public class SendRequestActivity : NodeActivityBase
{
    private readonly IAddressSpace _addressSpace;
    /// <summary>
    /// Set by Invoke and read by both callbacks; when the lookup fails it stays null and no
    /// callback is started.
    /// </summary>
    private DeviceOnlineViewNode _node;
    private readonly IParameterBrowsePathBuilder _pathBuilder;
    private readonly ILogger _logger;

    /// <summary>
    /// Hides the base property with a typed view: the getter yields null when the stored specifier
    /// is not a SendRequestSpecifier, and the setter stores it through SetNodeSpecifier.
    /// </summary>
    private new SendRequestSpecifier Specifier
    {
        get => base.Specifier as SendRequestSpecifier;
        set => SetNodeSpecifier(value);
    }

    /// <summary>
    /// The base constructor reads Id and CallContext from the specifier, so a null specifier throws
    /// before any field is assigned.
    /// </summary>
    public SendRequestActivity(IAddressSpace addressSpace, SendRequestSpecifier specifier, IAsyncResult externalAsyncResult, IParameterBrowsePathBuilder pathBuilder, ILogger logger) : base(externalAsyncResult, specifier.Id, specifier.CallContext)
    {
        _addressSpace = addressSpace;
        _pathBuilder = pathBuilder;
        _logger = logger;
        Specifier = specifier;
    }

    public override void Invoke()
    {
        try
        {
            var tempNode = _addressSpace.GetNode(base.Specifier.NodeRelativePath, base.Specifier.CallContext);
            // A node of any other type becomes null here and is reported as NodeNotFound below.
            _node = tempNode as DeviceOnlineViewNode;

            if (_node == null)
            {
                throw new StatusException(new Status(InformationModelStatus.NodeNotFound, StatusType.Bad, false), String.Format("Fail to retrieve Send Request View node from address space with node relative path: {0}.  This might not be supported on this node.", this.Specifier.NodeRelativePath));
            }

            // The request always runs against the device workspace of the view's configuration manager.
            WorkspaceHandle workspaceHandle = _node.ConfigurationManager.GetWorkspaceHandle(WorkspaceId.Device);
            var sendSpecifier = new SendCommRequestSpecifier(this.Specifier.Payload, workspaceHandle, this.Specifier.CallContext);
            // No async state is passed because the callback reads the node from _node; completion
            // is left to SendRequestCallback.
            _node.BeginSendRequest(sendSpecifier, new AsyncCallback(this.SendRequestCallback), null);
        }
        catch (Exception ex)
        {
            // A StatusException keeps its own status, while any other exception becomes
            // GeneralFailure; the result carries no node because the send never started.
            var status = new Status(InformationModelStatus.GeneralFailure, StatusType.Bad, false);
            if (ex is StatusException)
            {
                status = (ex as StatusException).Status;
            }

            this.Result = new SendRequestResult(this.Target, status, null);
            _logger.Log(new LogEntry("Unhandled exception occurred while executing SendRequest Activity", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
            this.RaiseCompleted();
        }
    }

    private void SendRequestCallback(IAsyncResult ar)
    {
        // The result starts with a snapshot of the node's identity and a Bad status. Later steps
        // overwrite that status only on failure, so a chain that succeeds throughout reports this
        // initial status.
        var results = new SendRequestResult(this.Target, new Status(null, StatusType.Bad, true), new Node
        {
            NodeId = _node.NodeId,
            BrowseName = _node.BrowseName,
            BrowsePath = _node.BrowsePath,
            TypeDefinition = _node.TypeDefinition
        });

        try
        {
            var commResult = _node.EndSendRequest(ar);

            if (!commResult.Status.IsSuccessful)
            {
                results.Status = commResult.Status;
            }
            else
            {
                // The identifiers are collected in reply order, and ResolveOverlappedPathCallBack
                // relies on that order to match paths back to values by index. The cast throws for
                // any other identifier type, and that ends the chain as GeneralFailure below.
                var list = new List<DdItemReferenceIdentifier>();
                foreach (var replyValue in commResult.ReplyParameterValues)
                {
                    list.Add((DdItemReferenceIdentifier)replyValue.ReferenceIdentifier);
                }
                // The partly built result and the comm result travel together as async state.
                // Returning here skips the completion at the end of this method, because the path
                // callback completes the activity instead.
                _pathBuilder.BeginGetEditBrowsePaths(_node, _node.ConfigurationManager, this.Specifier.CallContext, list, new AsyncCallback(this.ResolveOverlappedPathCallBack), new Tuple<SendRequestResult, SendCommRequestResult>(results, commResult));
                return;
            }
        }
        catch (Exception ex)
        {
            var status = new Status(InformationModelStatus.GeneralFailure, StatusType.Bad, false);
            if (ex is StatusException)
            {
                status = (ex as StatusException).Status;
            }

            results.Status = status;
            _logger.Log(new LogEntry("Unhandled exception occurred while executing SendRequest activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
        }

        // Reached after a failed send status or after any exception, including one thrown while
        // starting path resolution.
        this.Result = results;
        this.RaiseCompleted();
    }

    private void ResolveOverlappedPathCallBack(IAsyncResult ar)
    {
        var operation = (Tuple<SendRequestResult, SendCommRequestResult>)ar.AsyncState;
        var result = operation.Item1;
        var sendCommResult = operation.Item2;
        var variableResults = new List<SendRequestVariableResult>();
        try
        {
            // The lookups ran in reply order, so a path is matched to a reply value by its
            // position in that order.
            var browsePaths = _pathBuilder.EndGetEditBrowsePaths(ar);
            int i = 0;
            foreach (var replyValue in sendCommResult.ReplyParameterValues)
            {
                var variableResult = new SendRequestVariableResult
                {
                    Value = replyValue.Value,
                };
                // The i-th browse path goes with the i-th reply value, the same order in which the
                // identifiers were collected.
                variableResult.BrowsePath = browsePaths[i];
                i++;
                variableResults.Add(variableResult);
            }
            // VariableResults is assigned only after every reply value has a path; if an exception
            // occurs it is not assigned.
            result.VariableResults = variableResults;
        }
        catch (Exception ex)
        {
            // A failed path resolution replaces that status, as a failure in SendRequestCallback does.
            var status = new Status(InformationModelStatus.GeneralFailure, StatusType.Bad, false);
            if (ex is StatusException)
            {
                status = (ex as StatusException).Status;
            }

            result.Status = status;
        }
        // Both the success path and the failure path complete here with the result carried in from
        // SendRequestCallback.
        this.Result = result;
        this.RaiseCompleted();
    }
}

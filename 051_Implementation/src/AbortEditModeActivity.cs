/*
 * Aborts edit mode on one access-control node as an asynchronous activity. Invoke looks the node
 * up by its relative path. It refuses with InvalidState while the node's action manager reports
 * running actions, and otherwise starts BeginAbortEditMode with AbortEditModCallback as the
 * completion. The callback ends the operation, notifies subscribers for the node's system and
 * stores the status with a snapshot of the node. Every path that completes sets Result before
 * calling RaiseCompleted.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class AbortEditModeActivity : NodeActivityBase
{
    #region Private members

    /// <summary>
    /// Assigned in Invoke before BeginAbortEditMode is called, and read afterwards by
    /// AbortEditModCallback.
    /// </summary>
    private IAccessControlNode _node;
    private readonly IAddressSpace _addressSpace;
    private readonly ILogger _logger;
    private readonly IActionManagerResolver _actionManagerResolver;
    /// <summary>
    /// Called only after EndAbortEditMode returns, with the node's SystemId.
    /// </summary>
    private readonly ISystemReferenceService _bulkTransferTracker;

    /// <summary>
    /// Reads the base class's specifier through an as-cast, so it yields null if a specifier of
    /// another type was stored; writes go through SetNodeSpecifier.
    /// </summary>
    private AbortEditModeSpecifier _specifier
    {
        get { return Specifier as AbortEditModeSpecifier;}
        set { SetNodeSpecifier(value); }
    }
    #endregion

    #region Constructor

    public AbortEditModeActivity(
        IAddressSpace addressSpace,
        AbortEditModeSpecifier specifier, 
        IActionManagerResolver actionManagerResolver,
        ISystemReferenceService bulkTransferTracker,
        IAsyncResult asyncResult,
        ILogger logger)
        : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        _addressSpace = addressSpace;
        _specifier = specifier;
        _logger = logger;
        _actionManagerResolver = actionManagerResolver;
        _bulkTransferTracker = bulkTransferTracker;
    }

    #endregion

    #region Overridden methods

    public override void Invoke()
    {
        try
        {
            INode node = _addressSpace.GetNode(_specifier.NodeRelativePath, _specifier.CallContext);
            _node = node as IAccessControlNode;
            // Null when the path resolves to a node that is not an IAccessControlNode.
            if (null == _node)
            {
                throw new StatusException(
                    new Status(StatusCodes.InformationModelStatus.InvalidAccessControlNode),
                    string.Format("Fail to retrieve access control node from address space with node relative path : {0}", node.BrowsePath));
            }

            // The abort starts only when no actions are running on this node; otherwise the
            // request completes at once with InvalidState and no node in the result.
            if (!_actionManagerResolver.ResolveForNode(_node).HasRunningActions())
            {
                // On this path Invoke returns without setting Result; AbortEditModCallback sets it
                // and raises completion.
                _node.BeginAbortEditMode(_specifier.CallContext, AbortEditModCallback, this);
            }
            else
            {
                Result = new AbortEditModeResult(
                    Target,
                    new Status(StatusCodes.InformationModelStatus.InvalidState),
                    null);

                base.RaiseCompleted();
                return;
            }
        }
        catch (StatusException statusException)
        {
            // A StatusException keeps its own status in the result, while any other exception
            // below is reported as Bad.
            Result = new AbortEditModeResult(Target, statusException.Status, null);

            LogEntry logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.",
                new List<string> {"General", "Information Model"}, null);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", statusException);

            _logger.Log(logEntry);

            base.RaiseCompleted();
        }
        catch (Exception exception)
        {
            Result = new AbortEditModeResult(
                Target,
                new Status(StatusCodes.InformationModelStatus.Bad),
                null);

            LogEntry logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for abort edit activity.",
                new List<string> {"General", "Information Model"}, null);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);

            base.RaiseCompleted();
        }
    }

    /// <summary>
    /// Takes the status from EndAbortEditMode, or from a caught exception, and puts it into the
    /// result with a copy of the node's id, names, path and type definition.
    /// </summary>
    private void AbortEditModCallback(IAsyncResult result)
    {
        Status resultStatus;
        try
        {
            resultStatus = _node.EndAbortEditMode(result);
            // Skipped when EndAbortEditMode throws, so subscribers are notified only after the
            // abort ends without an exception.
            _bulkTransferTracker.NotifySubscribersForSystem(_node.SystemId);
        }
        catch (StatusException statusException)
        {
            resultStatus = statusException.Status;
            LogEntry logEntry = new LogEntry("AbortEditModCallback() ended unsuccessfully with statusException.",
                new List<string> {"General", "Information Model"}, null);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", statusException);

            _logger.Log(logEntry);
        }
        catch (Exception exception)
        {
            resultStatus = new Status(StatusCodes.InformationModelStatus.Bad);

            LogEntry logEntry = new LogEntry("Unhandled exception occurred while executing AbortEditModCallback() for abort edit activity.",
                new List<string> {"General", "Information Model"}, null);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", exception);

            _logger.Log(logEntry);
        }

        // Unlike the refusal and failure results in Invoke, this result always carries a Node
        // built from _node, even when resultStatus reports an error.
        Result = new  AbortEditModeResult(Target,
            resultStatus ,
            new Node {NodeId = _node.NodeId, BrowseName = _node.BrowseName, BrowsePath = _node.BrowsePath, TypeDefinition = _node.TypeDefinition});
        
        base.RaiseCompleted();
    }

    #endregion
}

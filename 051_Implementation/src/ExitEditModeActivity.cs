using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Node = Velledex.CCS.InformationModel.Data.Node;

/// <summary>
/// This Activity allows a client to commit changes to the node.
/// </summary>
public class ExitEditModeActivity : NodeActivityBase
{
    #region Private Fields

    /// <summary>
    /// Set in Invoke and read in the callback. It is null if Invoke fails before or at the node
    /// lookup.
    /// </summary>
    private IAccessControlNode editableNode;
    private readonly IAddressSpace addressSpace;
    private readonly ILogger Logger;
    private readonly IActionManagerResolver actionManagerResolver;
    private readonly ISystemReferenceService bulkTransferTracker;
    #endregion

    #region Properties
    private new ExitEditModeSpecifier Specifier
    {
        get { return base.Specifier as ExitEditModeSpecifier; }
        set { base.SetNodeSpecifier(value); }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// This constructor initializes an new instance of ExitEditModeActivity class.
    /// </summary>
    /// <param name="addressSpace">addressSpace instance for navigating to nodes in the information model.</param>
    /// <param name="specifier">ExitEditModeSpecifier instance to get relevant data.</param>
    /// <param name="actionManagerResolver">instance to resolve the action manager of a node.</param>
    /// <param name="bulkTransferTracker">instance keeping track of the nodes marked for bulk transfer.</param>
    /// <param name="asyncResult">IAsyncResult instance of the asynchronous operation.</param>
    /// <param name="Logger">ILogger instance to log events.</param>
    public ExitEditModeActivity(IAddressSpace addressSpace, ExitEditModeSpecifier specifier, IActionManagerResolver actionManagerResolver,
        ISystemReferenceService bulkTransferTracker, IAsyncResult asyncResult, ILogger Logger)
        : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        this.Specifier = specifier;
        this.Logger = Logger;
        this.addressSpace = addressSpace;
        this.actionManagerResolver = actionManagerResolver;
        this.bulkTransferTracker = bulkTransferTracker;
        // The activity is not completed until the transfer has finished. Completion is then signalled
        // through RaiseCompleted, either in the catch of Invoke or at the end of the callback.
        this.IsCompleted = false;
    }
    #endregion


    #region Public Methods

    /// <summary>
    /// The following logic is implemented in this override of the Invoke() method:
    /// 1) Use the IAddressSpace.GetNode() method to retrieve the access control node
    /// 2) Begin the configuration transfer, which invokes ExitEditModCallback on completion.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            // The base Specifier is used here, so the lookup still works if the cast in the
            // Specifier property would yield null.
            var nodeFromAddressSpace = addressSpace.GetNode(base.Specifier.NodeRelativePath, base.Specifier.CallContext);
            editableNode = nodeFromAddressSpace as IAccessControlNode;
            if (editableNode == null)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidOperationGetNodeByInstanceId),
                    string.Format("Fail to retrieve access control node from address space with node relative path: {0}", Specifier.NodeRelativePath));
            }

            // Invoke returns right after starting the transfer. The result and RaiseCompleted come
            // from ExitEditModCallback. If the transfer never calls back, the activity never
            // completes.
            actionManagerResolver.ResolveForNode(editableNode).BeginTransferConfig(editableNode, Specifier.Reason, base.Specifier.CallContext, new AsyncCallback(ExitEditModCallback), null);
        }
        catch (Exception exception)
        {
            Status status = new Status(StatusCodes.InformationModelStatus.UnExpectedFailure);
            StatusException statusException = exception as StatusException;
            if (statusException != null)
            {
                status = statusException.Status;
            }

            this.Result = new ExitEditModeResult(Target, status, null);
            LogEntry logEntry = new LogEntry("Unhandled exception occurred while executing ExitEditModCallback() for exit edit activity.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", exception);
            Logger.Log(logEntry);
            // Only reached when the transfer was not started, so completion is raised here instead
            // of in the callback.
            base.RaiseCompleted();
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// This method is invoked as a callback when the configuration transfer started in Invoke() has finished.
    /// 1) End the configuration transfer and take over its status and view commit results.
    /// 2) Update the bulk transfer marking of the node.
    /// 3) Complete with the result of the operation.
    /// </summary>
    /// <param name="asyncResult">asyncResult instance for BeginTransferConfig() Call.</param>
    void ExitEditModCallback(IAsyncResult asyncResult)
    {
        // The result starts out successful and is then overwritten by the transfer status. If
        // EndTransferConfig throws, the exception status replaces it while the node identity is
        // kept.
        ExitEditModeResult result = new ExitEditModeResult(Target, new Status() { IsSuccessful = true }, new Node
        {
            NodeId = editableNode.NodeId,
            BrowseName = editableNode.BrowseName,
            BrowsePath = editableNode.BrowsePath,
            TypeDefinition = editableNode.TypeDefinition,
        });
        try
        {
            CommitViewState transferResult = actionManagerResolver.ResolveForNode(editableNode).EndTransferConfig(asyncResult);

            result.Status = transferResult.Status;
            result.ViewCommitResults = transferResult.Results;

            // The bulk-transfer mark is removed only after a successful commit. If removal fails,
            // a successful commit is turned into a failure.
            if (transferResult.Status.IsSuccessful == true && !this.bulkTransferTracker.SetParameterValues(editableNode.SystemId))
            {
                //Added verbose error message that is saved into Status.StatusData if we fail to write the entries into the database
                Status failedToEditDatabase = new Status
                {
                    IsSuccessful = false,
                    StatusData = "Error in saving IsMarkedForBulkTransfer value to the database."
                };

                //Since this is currently an editing database error, we add the custom error message to the 
                //Inner status of the final result to propogate the error message up to the client.
                IEnumerable<Status> innerStatuses = new List<Status>()
                {
                    failedToEditDatabase
                };
                // The transfer result's own status is changed here. Its existing inner statuses
                // are kept, and the new error is appended to them.
                transferResult.Status.IsSuccessful = failedToEditDatabase.IsSuccessful;
                //Concat the old with the new inner statuses.
                IEnumerable<Status> totalInnerStatuses = transferResult.Status.InnerStatuses.Concat(innerStatuses);
                transferResult.Status.InnerStatuses = totalInnerStatuses;
                //Add the result back to status group
                result.Status = transferResult.Status;
            }

        }
        catch (StatusException statusException)
        {
            result.Status = statusException.Status;
            LogEntry logEntry = new LogEntry("ExitEditModeCallback() ended unsuccessfully with statusException.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", statusException);
            Logger.Log(logEntry);
        }
        catch (Exception exception)
        {
            result.Status = new Status(StatusCodes.InformationModelStatus.UnExpectedFailure);
            LogEntry logEntry = new LogEntry("Unhandled exception occurred while executing ExitEditModeCallback for exit edit activity.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", exception);
            Logger.Log(logEntry);
        }

        //Finally, complete the result
        this.Result = result;

        // Raised after Result is set, so listeners always see the final result, including after an
        // exception.
        base.RaiseCompleted();
    }
    #endregion
}

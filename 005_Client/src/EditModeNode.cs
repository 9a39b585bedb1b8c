/*
 * Runs edit-mode and lock requests for one information model node as blocking calls on the
 * activity manager. Each public method builds a specifier from NodeId, the "/" path, a fresh call
 * context and Id, starts the operation with a no-op callback, then ends it at once so the caller
 * waits for the outcome. The returned status becomes a client result. ExitEditMode does more: on
 * failure it gathers per-view and per-variable commit errors and reads each failed variable as a
 * parameter through the parameter factory. Apart from that factory no state is kept, and the
 * methods do not check the order in which they are called.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;

using ExitEditModeResult = Velledex.CCS.Client.Interfaces.Results.ExitEditModeResult;

/// <summary>
/// Provides edit mode and lock control for an information model node.
/// </summary>
public class EditModeNode : BaseNode, IAccessControl
{
    /// <summary>
    /// Used only by ExitEditMode, to turn a failed variable's browse path into an IParameter for
    /// its error detail.
    /// </summary>
    private readonly IParameterFactory parameterFactory;

    /// <summary>
    /// Initializes a new instance of the EditModeNode class.
    /// </summary>
    /// <param name="name">The name of the node.</param>
    /// <param name="activityManager">The activity manager.</param>
    /// <param name="subscriptionActivityManager">The subscription activity manager.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="modelContext">The model context.</param>
    /// <param name="parameterFactory">Factory for mapping parameters</param>
    /// <param name="systemId">The system id.</param>
    public EditModeNode(string name, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, IParameterFactory parameterFactory, SystemId systemId)
        : base(name, activityManager, subscriptionActivityManager, logger, modelContext, systemId)
    {
        if (name == null)
        {
            throw new ArgumentNullException("systemIdentificationPath", "systemIdentificationPath cannot be null.");
        }

        // This check runs after the base constructor has already received the other arguments, so
        // the field is never null once construction succeeds.
        if (parameterFactory == null)
        {
            throw new ArgumentNullException("parameterFactory", "parameterFactory cannot be null.");
        }

        this.parameterFactory = parameterFactory;
    }

    /// <summary>
    /// Enters the edit mode.
    /// </summary>
    public SingleResult<string> EnterEditMode()
    {
        SingleResult<string> result;

        // The same NodeId, "/" path, call context and Id combination is used by every operation in
        // this class, so the server sees them all as coming from this node.
        var specifier = new EnterEditModeSpecifier(this.NodeId, "/", this.CreateCallContext(), this.Id);

        // The callback does nothing and the state is null, so the outcome is read only through the
        // End call below.
        var asyncResult = this.activityManager.BeginEnterEditMode(specifier, completed => { }, null);

        // End is called straight away on the same thread, so EnterEditMode does not return until
        // the operation has finished.
        var enterEditModeResult = this.activityManager.EndEnterEditMode(asyncResult);

        if (enterEditModeResult.Status.IsSuccessful)
        {
            result = new SingleResult<string>("EnterEditMode succeeded");
        }
        else
        {
            // On failure the server status is kept next to the client code EnterEditModeFailed, so
            // callers can see both the local and the underlying reason.
            result = new SingleResult<string>(enterEditModeResult.Status, ClientStatus.EnterEditModeFailed);
        }

        return result;
    }

    /// <summary>
    /// Exits the edit mode.
    /// </summary>
    /// <param name="reason">The reason for exiting the edit mode.</param>
    public ExitEditModeResult ExitEditMode(string reason)
    {
        ExitEditModeResult result;

        var exitEditModeSpecifier = new ExitEditModeSpecifier(this.NodeId, "/", this.CreateCallContext(), reason, this.Id);

        var asyncResult = this.activityManager.BeginExitEditMode(exitEditModeSpecifier, completed => { }, null);

        var exitEditModeResult = this.activityManager.EndExitEditMode(asyncResult);

        // Returned even on success, where it stays empty.
        var viewErrors = new List<ViewErrorDetail>();

        if (exitEditModeResult.Status.IsSuccessful)
        {
            result = new ExitEditModeResult(new DefaultClientStatus(), viewErrors);
        }
        else
        {
            // If the server sends no view results, the caller gets a failure status with an empty
            // view list.
            if (exitEditModeResult.ViewCommitResults != null)
            {
                foreach (var viewCommitResult in exitEditModeResult.ViewCommitResults)
                {
                    var parameterErrors = new List<ParameterErrorDetail>();

                    // Parameter details are collected only for views that failed, but every view
                    // still gets an entry. For example, two views where only the first failed,
                    // with three variable results, give two ViewErrorDetail entries: the first
                    // holds three parameter errors and the second holds none.
                    if (viewCommitResult.VariableCommitResults != null &&
                        viewCommitResult.Status.IsSuccessful == false)
                    {
                        using (var variableCommitResults = viewCommitResult.VariableCommitResults.GetEnumerator())
                        {
                            while (variableCommitResults.MoveNext())
                            {
                                var variableCommitResult = variableCommitResults.Current;

                                // The variable is read again from the root node by its browse
                                // path, so each failed variable costs one extra node read before
                                // its error detail can be built.
                                var parameter =
                                    this.ReadNodeAs<IParameter, VariableType>(this.parameterFactory.CreateParameter, this.activityManager.RootNodeId, variableCommitResult.VariableBrowsePath);

                                parameterErrors.Add(new ParameterErrorDetail(variableCommitResult.Status, variableCommitResult.CommunicationResponse, parameter));
                            }
                        }
                    }

                    viewErrors.Add(new ViewErrorDetail(viewCommitResult.Status, viewCommitResult.ViewName, parameterErrors));
                }
            }

            // Wraps the server status inside a client status of type ClientEditModeFailed, so
            // callers can tell that the failure came from exiting edit mode.
            result =
                new ExitEditModeResult(
                    new Status(
                        ClientStatus.ExitEditModeFailed,
                        StatusType.ClientEditModeFailed,
                        exitEditModeResult.Status,
                        false),
                        viewErrors);
        }

        return result;
    }

    /// <summary>
    /// Aborts the edit mode.
    /// </summary>
    /// <returns>The result.</returns>
    public SingleResult<string> AbortEditMode()
    {
        SingleResult<string> result;

        var abortEditModeSpecifier = new AbortEditModeSpecifier(this.NodeId, "/", this.CreateCallContext(), this.Id);

        // Blocks in the same way as EnterEditMode, because End is called immediately after Begin.
        var asyncResult = this.activityManager.BeginAbortEditMode(abortEditModeSpecifier, completed => { }, null);

        var abortEditModeResult = this.activityManager.EndAbortEditMode(asyncResult);

        if (abortEditModeResult.Status.IsSuccessful)
        {            
            result = new SingleResult<string>("AbortEditMode succeeded");
        }
        else
        {
            result = new SingleResult<string>(abortEditModeResult.Status, ClientStatus.AbortEditModeFailed);
        }

        return result;
    }
    
    /// <summary>
    /// Establishes control over editing parameters
    /// </summary>
    public SingleResult<string> InitLock()
    {
        SingleResult<string> result;

        // Locking uses the same blocking Begin/End pattern, and nothing in this class ties it to
        // the edit-mode calls.
        var lockSpecifier = new LockSpecifier(this.NodeId, "/", this.CreateCallContext(), this.Id);

        var asyncResult = this.activityManager.BeginLock(lockSpecifier, completed => { }, null);

        var lockResult = this.activityManager.EndLock(asyncResult);

        if (lockResult.Status.IsSuccessful)
        {            
            result = new SingleResult<string>("InitLock succeeded");
        }
        else
        {
            result = new SingleResult<string>(lockResult.Status, ClientStatus.InitLockFailed);
        }

        return result;
    }

    /// <summary>
    /// Releases control over editing parameters
    /// </summary>
    public SingleResult<string> ExitLock()
    {
        SingleResult<string> result;

        // The unlock specifier is built from the same node identity as the lock, so it applies to
        // the lock this node took with InitLock.
        var unlockSpecifier = new UnlockSpecifier(this.NodeId, "/", this.CreateCallContext(), this.Id);

        var asyncResult = this.activityManager.BeginUnlock(unlockSpecifier, completed => { }, null);

        var unlockResult = this.activityManager.EndUnlock(asyncResult);

        if (unlockResult.Status.IsSuccessful)
        {            
            result = new SingleResult<string>("ExitLock succeeded");
        }
        else
        {
            // As with the other methods, a failed unlock returns the server status together with
            // its own client code, ExitLockFailed.
            result = new SingleResult<string>(unlockResult.Status, ClientStatus.ExitLockFailed);
        }

        return result;
    }
}

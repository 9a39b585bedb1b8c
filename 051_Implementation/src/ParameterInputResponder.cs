using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Represents the action response call back for parameter input action.
/// </summary>
public class ParameterInputResponder : IParameterInputActionResponseCallback
{
    /// <summary>
    /// The configure callback.
    /// </summary>
    private readonly IParameterInputActionResponseConfigureCallback configureCallback;

    /// <summary>
    /// The action response handler.
    /// </summary>
    private readonly IActionResponseHandler responseHandler;

    /// <summary>
    /// The action id.
    /// </summary>
    private readonly ActionId actionId;

    /// <summary>
    /// The logger.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// The lock object.
    /// </summary>
    private readonly object lockObject = new object();

    /// <summary>
    /// The flag indicating weather the response is already sent once or not.
    /// </summary>
    private bool isResponseAlreadySent;

    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterInputResponder"/> class.
    /// </summary>
    /// <param name="configureCallback">The configure callback.</param>
    /// <param name="responseHandler">The action response handler.</param>
    /// <param name="node">The node.</param>
    /// <param name="instanceId">The instance id.</param>
    /// <param name="actionId">The action id.</param>
    /// <param name="logger">The logger.</param>
    public ParameterInputResponder(IParameterInputActionResponseConfigureCallback configureCallback, IActionResponseHandler responseHandler, INode node, string instanceId, ActionId actionId, ILogger logger)
    {
        this.configureCallback = configureCallback;
        this.responseHandler = responseHandler;
        this.actionId = actionId;
        this.logger = logger;
        this.Node = node;
        this.ActionName = instanceId;
        this.isResponseAlreadySent = false;
    }

    /// <summary>
    /// Gets or sets the option node.
    /// </summary>
    public INode Node { get; set; }

    /// <summary>
    /// Gets the instance id.
    /// </summary>
    public string ActionName { get; private set; }

    /// <summary>
    /// Models the action instance and initiate the action execution
    /// </summary>
    /// <param name="actionResponse">The action response.</param>
    /// <param name="callback">The method to be invoked on completion.</param>
    /// <param name="state">The state to be passed to invoker.</param>
    /// <returns>
    /// The async operation context.
    /// </returns>
    public IAsyncResult BeginRespondAction(ParameterInputActionResponse actionResponse, AsyncCallback callback, object state)
    {
        // The async result is created before the guard so the same object can be handed to the
        // handler as its state and later returned to the caller.
        var asyncResult = new AsyncResult<Status>(callback, state);
        lock (this.lockObject)
        {
            // Only one answer may be in flight or accepted at a time; a second call while the flag
            // is set fails with ResponseAlreadyReceived instead of starting another processing
            // round.
            if (this.isResponseAlreadySent)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.ResponseAlreadyReceived, StatusType.Error, false), "Response is already sent once.");
            }
            else
            {
                // The flag is set inside the lock, before the handler is called, so two concurrent
                // callers cannot both pass the check.
                this.isResponseAlreadySent = true;
            }
        }

        try
        {
            this.responseHandler.BeginParameterInputResponse(actionResponse, this.configureCallback, this.Node, this.ActionName, this.actionId, this.RespondingActionCallback, asyncResult);
        }
        catch (Exception e)
        {
            // If the handler throws synchronously no callback will ever run, so the flag is
            // cleared here to let the caller answer again before the exception is rethrown.
            lock (this.lockObject)
            {
                this.isResponseAlreadySent = false;
            }

            throw;
        }

        return asyncResult;
    }

    /// <summary>
    /// Handles the action response call back, converts to sync call and puts the response in to async result.
    /// </summary>
    /// <param name="result">The result of action response.</param>
    private void RespondingActionCallback(IAsyncResult result)
    {
        try
        {
            // The handler must pass back the async result created in BeginRespondAction as
            // AsyncState; any other state makes this cast throw, which the outer catch only logs,
            // leaving the caller waiting.
            var asyncResult = (AsyncResult<Status>)result.AsyncState;
            Status actionResult = null;
            try
            {
                // A failure while ending the handler call becomes a Bad status, so the caller
                // still gets a completed result.
                actionResult = this.responseHandler.EndParameterInputConfiguration(result);
            }
            catch (Exception e)
            {
                actionResult = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Error, false);
                var logEntry = new LogEntry("Exception occurred while responding action to configuration call back", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                this.logger.Log(logEntry);
            }

            // Only an unsuccessful outcome clears the flag; after a successful answer every later
            // call is refused.
            if (!actionResult.IsSuccessful)
            {
                lock (this.lockObject)
                {
                    this.isResponseAlreadySent = false;
                }
            }

            // The caller is completed after the flag is reset, so a caller that retries from its
            // completion callback already sees the cleared flag.
            asyncResult.SetAsCompleted(actionResult, null, false);
        }
        catch (Exception e)
        {
            // Exceptions are logged but not rethrown because this runs on the handler's completion
            // path, where nobody would observe them.
            var logEntry = new LogEntry("Unhandled exception occurred while responding action to configuration call back", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Gets the status of invocation once the action completes.
    /// </summary>
    /// <param name="ar">The call back result.</param>
    /// <returns>
    /// The status of the action execution.
    /// </returns>
    public Status EndRespondAction(IAsyncResult ar)
    {
        // The result passed in must be the one returned by BeginRespondAction, otherwise the cast
        // throws.
        return ((AsyncResult<Status>)ar).EndInvoke();
    }
}

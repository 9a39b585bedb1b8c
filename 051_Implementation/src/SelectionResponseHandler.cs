/*
 * Accepts one selection response for an action and passes it to an IActionResponseHandler through
 * the Begin/End asynchronous pattern. BeginRespondAction marks the response as sent, then starts
 * BeginSelectionResponse and passes its own AsyncResult as the state. ConfigurationCallBack later
 * recovers that result, ends the configuration and completes it with the Status. A failed start or
 * an unsuccessful Status clears the sent flag so another response can be tried.
 */
using System;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;

public class SelectionResponseHandler : ISelectionResponseCallback
{
    private readonly ISelectionResponseConfigureCallback _configurationCallBack;
    private readonly IActionResponseHandler _responseHandler;
    private readonly ActionId _actionId;
    private readonly ILogger logger;
    private INode _node;
    private string _componentName;
    /// <summary>
    /// Read and written only under syncRoot; it stays true after a successful response, so later
    /// calls are refused.
    /// </summary>
    private bool _responseSent;
    private readonly Object syncRoot = new Object();

    public INode Node { get => _node; set => _node = value; }
    public string Reference { get => _componentName; private set => _componentName = value; }

    public SelectionResponseHandler(ISelectionResponseConfigureCallback configurationCallBack, IActionResponseHandler responseHandler,
                                    INode node, string componentName, ActionId actionId, ILogger logger)
    {
        _configurationCallBack = configurationCallBack;
        _responseHandler = responseHandler;
        _actionId = actionId;
        this.logger = logger;
        Node = node;
        Reference = componentName;
        _responseSent = false;
    }

    public IAsyncResult BeginRespondAction(SelectionResponse actionResponse, AsyncCallback callback, Object state)
    {
        AsyncResult<Status> ar = new AsyncResult<Status>(callback, state);

		// The check and the set happen under one lock, so of two concurrent callers only one
		// proceeds and the other gets InvalidAction.
		lock(syncRoot)
		{
			if (_responseSent)
			{
				throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidAction), "Response is already sent once.");
			}

			_responseSent = true;
		}

        try
        {
            _responseHandler.BeginSelectionResponse(actionResponse, _configurationCallBack, Node, Reference, _actionId, new AsyncCallback(ConfigurationCallBack), ar);
        }
		catch(Exception)
		{
            // The handler threw before anything started, so the flag is reopened and the original
            // exception is rethrown with its stack intact.
            lock (syncRoot)
            {
                _responseSent = false;
            }
            throw;
		}
        return ar;
    }

    void ConfigurationCallBack(IAsyncResult asyncResult)
    {
        try
        {
            Status status;
            // This is the AsyncResult created in BeginRespondAction and passed as state, so
            // completing it finishes the caller's operation.
            AsyncResult<Status> ar = (AsyncResult<Status>)asyncResult.AsyncState;

            try
            {
                status = _responseHandler.EndSelectionConfiguration(asyncResult);
            }
            catch (Exception e)
            {
                // A failure while ending the configuration becomes an UnknownError status instead
                // of escaping, so the caller still receives a completed result.
                status = new Status(StatusCodes.InformationModelStatus.UnknownError);
                LogEntry logEntry = new LogEntry(string.Format("Exception occurred while responding action to configuration call back"), new string[] { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                logger.Log(logEntry);
            }

            if (!status.IsSuccessful)
            {
                lock (syncRoot)
                {
                    _responseSent = false;
                }
            }

            // The last argument is false because completion happens later in this callback rather
            // than inside the Begin call.
            ar.SetAsCompleted(status, null, false);
        }
        catch (Exception exception)
        {
            // Exceptions here are only logged and not rethrown.
            LogEntry logEntry = new LogEntry("Unhandled exception occurred while responding action to configuration call back", new string[] { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            logger.Log(logEntry);
        }
    }

    public Status EndRespondAction(IAsyncResult ar)
    {
        // The argument must be the result returned by BeginRespondAction, because it is cast to
        // AsyncResult<Status> to read the completed Status.
        return ((AsyncResult<Status>)ar).EndInvoke();
    }
}

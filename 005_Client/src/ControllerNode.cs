using System;
using System.Linq;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using SendRequestSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.SendRequestSpecifier;
using SendRequestResult = Velledex.CCS.InformationModel.Interfaces.Results.SendRequestResult;

/// <summary>
///     Controller node supporting requests, direct access, transfers and polling control.
/// </summary>
public class ControllerNode : ScanDeviceView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ControllerNode" /> class.
    /// </summary>
    /// <param name="name">The name of this node instance.</param>
    /// <param name="logger">The logger to use within this node instance.</param>
    /// <param name="systemId">The application ID being used.</param>
    public ControllerNode(
        string name,
        IActivityManager activityManager,
        ITopLevelFunctionalGroupFactory funcGroupFactory,
        IParameterFactory parameterFactory,
        IBlockFactory blockFactory,
        ILogger logger,
        ISubscriptionActivityManager subscriptionActivityManager,
        IModelContext modelContext,
        IBaseTFactory baseTFactory,
        IUidResultConverter uidResultConverter,
        IImageFactory imageFactory,
        IActionFactory actionFactory,
        IDdTemplateFactory ddTemplateFactory,
        IUnitRelationFactory unitRelationFactory,
        IRefreshRelationFactory refreshRelationFactory,
        SystemId systemId)
        : base(
            name,
            activityManager,
            funcGroupFactory,
            parameterFactory,
            blockFactory,
            logger,
            subscriptionActivityManager,
            modelContext,
            baseTFactory,
            uidResultConverter,
            imageFactory,
            actionFactory,
            ddTemplateFactory,
            unitRelationFactory,
            refreshRelationFactory,
            systemId)
    {
    }

    /// <summary>
    ///     Sends a request to multiple variables.
    /// </summary>
    /// <param name="sendRequestPayload">The payload containing the variables and data to send.</param>
    /// <returns>A <see cref="ResultList{Answer}" /> containing a crude list of any data received.</returns>
    public ResultList<ParameterValuePair> SendRequest(SendRequestPayload sendRequestPayload)
    {
        // Blocks the caller until the chained parameter searches finish, because EndSendRequest
        // waits on the same async result that the callback completes.
        IAsyncResult asyncResult = this.BeginSendRequest(sendRequestPayload, result => { }, null);
        return this.EndSendRequest(asyncResult);
    }

    /// <summary>
    ///     Sends a request to multiple variables (Asynchronous operation).
    /// </summary>
    /// <param name="sendRequestPayload">The payload containing the variables and data to send.</param>
    /// <param name="callback">Callback that will be called when operation is complete.</param>
    /// <param name="state">State object.</param>
    /// <returns>The <see cref="IAsyncResult"/>.</returns>
    public IAsyncResult BeginSendRequest(SendRequestPayload sendRequestPayload, AsyncCallback callback, object state)
    {
        AsyncResult<ResultList<ParameterValuePair>> asyncResult = new AsyncResult<ResultList<ParameterValuePair>>(callback, state);
        var resultList = new ResultList<ParameterValuePair>();

        string path = this.CreateBookmarkPath();
        SendRequestSpecifier sendRequestSpecifier = new SendRequestSpecifier(this.activityManager.RootNodeId, path, this.CreateCallContext(), sendRequestPayload, this.Id);

        this.activityManager.BeginSendRequest(
            sendRequestSpecifier,
            asyncResponse =>
            {
                // This cast depends on the outer asyncResult being passed as the state argument of
                // BeginSendRequest below. Passing any other state breaks it.
                AsyncResult<ResultList<ParameterValuePair>> currentAsyncResult = (AsyncResult<ResultList<ParameterValuePair>>)asyncResponse.AsyncState;
                SendRequestResult response = this.activityManager.EndSendRequest(asyncResponse);

                if (!response.Status.IsSuccessful)
                {
                    // On failure the caller gets an empty list carrying the server status and
                    // SendRequestFailure, and no parameter searches run.
                    resultList.SetStatusFailure(response.Status, ClientStatus.ErrorSendingRequest);
                    currentAsyncResult.SetAsCompleted(resultList, null, false);
                    return;
                }

                if (!response.VariableResults.Any())
                {
                    currentAsyncResult.SetAsCompleted(resultList, null, false);
                    return;
                }

                // The batch carries the outer async result, so the caller is released only when
                // the last parameter search finishes, not when the server answers.
                ParameterValueBatch parameterValueBatch = new ParameterValueBatch(response.VariableResults.ToList(), currentAsyncResult);

                // Only the first search starts here. OnParameterSearchCompleted starts each later
                // one, so the searches run one at a time in the order of VariableResults.
                this.FindSendRequestResults(parameterValueBatch);
            },
            asyncResult);

        return asyncResult;
    }

    /// <summary>
    ///     Synchronous completion of an asynchronous operation.
    /// </summary>
    /// <param name="ar">Asynchronous result returned from <see cref="BeginSendRequest"/>. </param>
    /// <returns>Result of the operation.</returns>
    public ResultList<ParameterValuePair> EndSendRequest(IAsyncResult ar)
    {
        return ((AsyncResult<ResultList<ParameterValuePair>>)ar).EndInvoke();
    }

    /// <summary>
    ///     Sends a raw request to a variable.
    /// </summary>
    /// <param name="request">The request to send.</param>
    /// <returns>A response to the request.</returns>
    public SingleResult<ResponseBase> SendRawRequest(RequestBase request)
    {
        SendRawRequestResult result;

        string path = this.CreateBookmarkPath();
        SendRawRequestSpecifier sendRawRequestSpecifier = new SendRawRequestSpecifier(this.activityManager.RootNodeId, path, this.CreateCallContext(), request, this.Id);

        // The empty callback does nothing. The End call blocks until the raw response arrives.
        result = this.activityManager.EndSendRawRequest(this.activityManager.BeginSendRawRequest(sendRawRequestSpecifier, asyncResult => { }, null));

        if (!result.Status.IsSuccessful)
        {
            // On failure the server status is kept and SendRawRequestFailure is added. No response
            // object is returned.
            return new SingleResult<ResponseBase>(result.Status, ClientStatus.ErrorSendingRawRequest);
        }

        return new SingleResult<ResponseBase>(result.Response);
    }

    /// <summary>
    /// Enters direct access.
    /// </summary>
    /// <returns>A result showing the success of the operation.</returns>
    public SingleResult<string> EnterDirectAccess()
    {
        SingleResult<string> returnValue;

        string path = this.GetNodeBrowsePath();
        // Enter, exit and transfer send the browse path with the root prefix removed. Sending
        // requests and polling control send the bookmark path instead.
        path = this.StripRootPrefix(path);
        DirectAccessSpecifier directAccessSpecifier = new DirectAccessSpecifier(this.activityManager.RootNodeId, path, this.CreateCallContext(), this.Id);

        // Blocks until the server confirms or rejects entry into direct access.
        DirectAccessResult result = this.activityManager.EndEnterDirectAccess(this.activityManager.BeginEnterDirectAccess(directAccessSpecifier, asyncResult => { }, null));

        if (!result.Status.IsSuccessful)
        {
            returnValue = new SingleResult<string>(result.Status, ClientStatus.EnterDirectAccessFailed);
        }
        else
        {
            // On success the value is only a fixed message. Callers should check the status, not
            // the text.
            returnValue = new SingleResult<string>("EnterDirectAccess succeeded");
        }

        return returnValue;
    }

    /// <summary>
    /// Exits direct access.
    /// </summary>
    /// <param name="exitDirectAccessSpecifier">The specifier required to exit the model.</param>
    /// <returns>A result showing the success of the operation.</returns>
    public SingleResult<string> ExitDirectAccess(DirectAccessExitSpecifier exitDirectAccessSpecifier)
    {
        SingleResult<string> returnValue;

        // Checked before any path work so that nothing is sent to the server when the specifier is
        // missing.
        if (exitDirectAccessSpecifier == null)
        {
            throw new ArgumentNullException(nameof(exitDirectAccessSpecifier), $"{nameof(exitDirectAccessSpecifier)} must be valid.");
        }

        string path = this.GetNodeBrowsePath();
        path = this.StripRootPrefix(path);
        // Only ShouldInvalidateCache is taken from the caller's specifier. Root node, path,
        // context and Id come from this node.
        ExitDirectAccessSpecifier exitDirectAccessSpecifierInternal = new ExitDirectAccessSpecifier(this.activityManager.RootNodeId, path, this.CreateCallContext(), exitDirectAccessSpecifier.ShouldInvalidateCache, this.Id);

        DirectAccessResult result = this.activityManager.EndExitDirectAccess(this.activityManager.BeginExitDirectAccess(exitDirectAccessSpecifierInternal, asyncResult => { }, null));

        if (!result.Status.IsSuccessful)
        {
            returnValue = new SingleResult<string>(result.Status, ClientStatus.ExitDirectAccessFailed);
        }
        else
        {
            returnValue = new SingleResult<string>("ExitDirectAccess succeeded");
        }

        return returnValue;
    }

    /// <summary>
    /// Transfers data to and from an HHT.
    /// </summary>
    /// <param name="transferData">The data to transfer.</param>
    /// <returns>A result containing the data from the HHT.</returns>
    public SingleResult<string> Transfer(string transferData)
    {
        SingleResult<string> returnValue;

        // A null string is rejected. An empty string is not checked and is sent as is.
        if (transferData == null)
        {
            throw new ArgumentNullException(nameof(transferData), $"{nameof(transferData)} must be valid.");
        }

        string path = this.GetNodeBrowsePath();
        path = this.StripRootPrefix(path);
        TransferSpecifier transferSpecifier = new TransferSpecifier(this.activityManager.RootNodeId, path, this.CreateCallContext(), transferData, this.Id);

        TransferResult result = this.activityManager.EndTransfer(this.activityManager.BeginTransfer(transferSpecifier, asyncResult => { }, null));

        if (!result.Status.IsSuccessful)
        {
            // Transfer failures are reported as DirectAccessTransferFailure.
            returnValue = new SingleResult<string>(result.Status, ClientStatus.TransferDirectAccessFailed);
        }
        else
        {
            // On success the value is the data received back from the terminal.
            returnValue = new SingleResult<string>(result.ReceiveData);
        }

        return returnValue;
    }

    /// <summary>
    /// Pause polling within the server associated to this model.
    /// </summary>
    /// <returns>A <see cref="SingleResult{T}" /> indicating when completed.</returns>
    public SingleResult<string> PausePolling()
    {
        SingleResult<string> returnValue;
        PausePollingResult result;

        string path = this.CreateBookmarkPath();
        PausePollingSpecifier pausePollingSpecifier = new PausePollingSpecifier(this.activityManager.RootNodeId, path, this.CreateCallContext(), this.Id);

        // Blocks until the server answers the pause request.
        result = this.activityManager.EndPausePolling(this.activityManager.BeginPausePolling(pausePollingSpecifier, asyncResult => { }, null));

        if (!result.Status.IsSuccessful)
        {
            returnValue = new SingleResult<string>(result.Status, ClientStatus.PausePollingFailed);
            return returnValue;
        }

        // "Successful" carries no data and only marks completion.
        returnValue = new SingleResult<string>("Successful");
        return returnValue;
    }

    /// <summary>
    /// Resume polling within the server associated to this model.
    /// </summary>
    /// <returns>A <see cref="SingleResult{T}" /> indicating when completed.</returns>
    public SingleResult<string> ResumePolling()
    {
        SingleResult<string> returnValue;
        ResumePollingResult result;

        string path = this.CreateBookmarkPath();
        ResumePollingSpecifier resumePollingSpecifier = new ResumePollingSpecifier(this.activityManager.RootNodeId, path, this.CreateCallContext(), this.Id);

        // Blocks until the server answers the resume request.
        result = this.activityManager.EndResumePolling(this.activityManager.BeginResumePolling(resumePollingSpecifier, asyncResult => { }, null));

        if (!result.Status.IsSuccessful)
        {
            returnValue = new SingleResult<string>(result.Status, ClientStatus.ResumePollingFailed);
            return returnValue;
        }

        returnValue = new SingleResult<string>("Successful");
        return returnValue;
    }

    /// <inheritdoc />
    protected override TransferConfigEndPoint GetSourceTransferConfigEndPoint()
    {
        // The source end point of a transfer configuration is this node's Id in the online view.
        return new TransferConfigEndPoint(this.Id, ViewEnum.Online);
    }

    /// <summary>
    /// Searches for the parameter at the browse path of the batch's current variable result. It
    /// always continues in OnParameterSearchCompleted with the batch as state.
    /// </summary>
    private void FindSendRequestResults(ParameterValueBatch parameterValueBatch)
    {
        this.BeginReadNodeAs<IParameter, VariableType>(
            this.ParameterFactory.CreateParameter,
            this.activityManager.RootNodeId,
            parameterValueBatch.GetCurrentResult().BrowsePath,
            this.OnParameterSearchCompleted,
            parameterValueBatch);
    }

    /// <summary>
    /// Completion callback for each parameter search. It records the parameter, then either starts
    /// the next search or builds the final list.
    /// </summary>
    private void OnParameterSearchCompleted(IAsyncResult asyncResult)
    {
        ParameterValueBatch parameterValueBatch = (ParameterValueBatch)asyncResult.AsyncState;
        SingleResult<IParameter> parameter = this.EndBrowse<IParameter>(asyncResult);
        parameterValueBatch.AddParameter(parameter);
        // Advance must follow AddParameter so the found parameter is stored before the batch moves
        // to the next variable result.
        parameterValueBatch.Advance();

        if (!parameterValueBatch.IsExhausted)
        {
            // The next search is started from inside this callback, so this method also runs for
            // every later search.
            this.FindSendRequestResults(parameterValueBatch);
            return;
        }

        // A new list is built here instead of reusing the list created in BeginSendRequest. Its
        // entries come from the pairs the batch has gathered.
        ResultList<ParameterValuePair> localResultList = new ResultList<ParameterValuePair>();
        foreach (SingleResult<ParameterValuePair> parameterValuePair in parameterValueBatch.GetParameterValuePairs())
        {
            localResultList.AddSingleResult(parameterValuePair);
        }

        // This completes the outer async result, which releases EndSendRequest and invokes the
        // caller's callback.
        parameterValueBatch.SetCompleted(localResultList, null, false);
    }
}

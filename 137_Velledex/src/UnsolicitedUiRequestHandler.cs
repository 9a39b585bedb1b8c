using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

/// <summary>
/// Handles Unsolicited UI Requests received from Com-link by logging them and sending auto-abort responses.
/// </summary>
public class UnsolicitedUiRequestHandler : IActionConfigureCallback
{
    /// <summary>
    /// Every request and every completion callback writes to this logger. It is the only output of
    /// the handler apart from the responses.
    /// </summary>
    private readonly ILogger _logDestination;

    /// <summary>
    /// Creates the handler.
    /// </summary>
    /// <param name="logDestination">The logger that receives the request entries</param>
    public UnsolicitedUiRequestHandler(ILogger logDestination)
    {
        // The logger is not checked for null, so a null logger first fails at the first Log call
        // in a handler.
        _logDestination = logDestination;
    }

    #region IActionConfigureCallback members

    #region AcknowledgementRequest

    /// <summary>
    /// Triggered when the host sends an AcknowledgementRequest via
    /// Com-Link. An auto-abort response is sent.
    /// </summary>
    /// <param name="specifier">The ActionConfigure Request specifier</param>
    public void AcknowledgementRequest(AcknowledgementRequestConfigureSpecifier specifier)
    {
        // The entry is logged before BeginRespondAction, so the request is recorded even if
        // sending the response throws. Id is read through BaseRequestConfigureSpecifier, and a
        // null specifier fails here with nothing logged.
        LogEntry CurrentEntry = new LogEntry("UnsolicitedUI AcknowledgementRequest received. Sending an auto-abort response.", new List<string> { "General", "ConfigurationManager", "TransferConfig", ((BaseRequestConfigureSpecifier)specifier).Id.ToString() }, System.Diagnostics.TraceEventType.Information);
        _logDestination.Log(CurrentEntry);

        //Provide the auto-abort response
        SimpleActionConfigureResponse response = new SimpleActionConfigureResponse(Velledex.CCS.Common.Actions.AbortTypeEnum.Auto);

        // The specifier is passed as the async state because the callback needs its
        // ResponseCallback to call EndRespondAction. Any other state object would make the cast in
        // the callback throw.
        specifier.ResponseCallback.BeginRespondAction(response, new AsyncCallback(OnAcknowledgementRequest), specifier);
    }

    /// <summary>
    /// This is the callback method for the AcknowledgementRequest SimpleActionConfigResponse.EndRespondAction 
    /// call made in the AcknowledgementRequest.
    /// </summary>
    /// <param name="result">The status of the action for use by the sender of the AcknowledgementRequest</param>
    private void OnAcknowledgementRequest(IAsyncResult result)
    {
        Status status = null;
        LogEntry CurrentEntry = null;
        // This cast is outside the try block, so a state object of another type throws out of the
        // callback instead of being logged. AsyncState must be the specifier given to
        // BeginRespondAction.
        AcknowledgementRequestConfigureSpecifier specifier = (AcknowledgementRequestConfigureSpecifier)result.AsyncState;

        // The try keeps any exception from EndRespondAction or the logging from leaving the
        // callback. Such an exception is logged as an error and not rethrown.
        try
        {
            //AcknowledgementRequest SimpleActionConfigResponse.EndRespondAction
            if (specifier != null)
            {
                // EndRespondAction completes the call started in AcknowledgementRequest and must
                // get the same IAsyncResult. A null status fails on the next line and ends up in
                // the catch block.
                status = specifier.ResponseCallback.EndRespondAction(result);

                // A failed status is logged at Error level with the Status attached. Success is
                // logged only at Information level.
                if (!status.IsSuccessful)
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI AcknowledgementRequest Abort SimpleActionConfigResponse failed.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
                    CurrentEntry.ExtendedProperties.Add("Status", status);
                    _logDestination.Log(CurrentEntry);
                }
                else
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI AcknowledgementRequest Abort SimpleActionConfigResponse was successfully sent.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Information);
                    _logDestination.Log(CurrentEntry);
                }

            }
        }
        catch (Exception e)
        {
            // The specifier may be null here, so the Id tag becomes a null entry in the tag list
            // instead of causing a second exception inside the catch.
            CurrentEntry = new LogEntry("An exception occurred while processing the callback for the UnsolicitedUI AcknowledgementRequest SimpleActionConfigResponse.EndRespondAction", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier == null ? null : specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
            CurrentEntry.ExtendedProperties.Add("Exception", e);
            _logDestination.Log(CurrentEntry);
        }
    }

    #endregion

    #region DelayMessageRequest

    /// <summary>
    /// Triggered when the host sends an DelayMessageRequest via
    /// Com-Link. An auto-abort response is sent.
    /// </summary>
    /// <param name="specifier">The ActionConfigure Request specifier</param>
    public void DelayMessageRequest(DelayMessageRequestConfigureSpecifier specifier)
    {
        // Unlike the other requests, this entry has no Id tag, so it can only be matched to its
        // callback entries by order and timing.
        LogEntry CurrentEntry = new LogEntry("UnsolicitedUI DelayMessageRequest received. Sending an auto-abort response.", new List<string> { "General", "ConfigurationManager", "TransferConfig" }, System.Diagnostics.TraceEventType.Information);
        _logDestination.Log(CurrentEntry);

        //Provide the auto-abort response
        SimpleActionConfigureResponse response = new SimpleActionConfigureResponse(Velledex.CCS.Common.Actions.AbortTypeEnum.Auto);

        // The specifier is passed as the async state so OnDelayMessageRequest can reach its
        // ResponseCallback. The types must match for the cast in the callback.
        specifier.ResponseCallback.BeginRespondAction(response, new AsyncCallback(OnDelayMessageRequest), specifier);
    }

    /// <summary>
    /// This is the callback method for the DelayMessageRequest SimpleActionConfigResponse.EndRespondAction 
    /// call made in the DelayMessageRequest.
    /// </summary>
    /// <param name="result">The status of the action for use by the sender of the DelayMessageRequest</param>
    private void OnDelayMessageRequest(IAsyncResult result)
    {
        Status status = null;
        LogEntry CurrentEntry = null;
        // The cast is outside the try block, so a state object of another type throws out of the
        // callback.
        DelayMessageRequestConfigureSpecifier specifier = (DelayMessageRequestConfigureSpecifier)result.AsyncState;

        try
        {
            //DelayMessageRequest SimpleActionConfigResponse.EndRespondAction
            if (specifier != null)
            {
                // This completes the BeginRespondAction call from DelayMessageRequest and needs
                // that call's IAsyncResult.
                status = specifier.ResponseCallback.EndRespondAction(result);

                if (!status.IsSuccessful)
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI DelayMessageRequest Abort SimpleActionConfigResponse failed.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
                    CurrentEntry.ExtendedProperties.Add("Status", status);
                    _logDestination.Log(CurrentEntry);
                }
                else
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI DelayMessageRequest Abort SimpleActionConfigResponse was successfully sent.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Information);
                    _logDestination.Log(CurrentEntry);
                }
            }
        }
        catch (Exception e)
        {
            // A null specifier turns the Id tag into a null entry, so the catch block does not
            // throw again.
            CurrentEntry = new LogEntry("An exception occurred while processing the callback for the UnsolicitedUI DelayMessageRequest SimpleActionConfigResponse.EndRespondAction", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier==null ? null : specifier.Id.ToString()}, System.Diagnostics.TraceEventType.Error);
            CurrentEntry.ExtendedProperties.Add("Exception", e);
            _logDestination.Log(CurrentEntry);
        }

    }

    #endregion

    #region InfoRequest

    /// <summary>
    /// Triggered when the host sends an InfoRequest via Com-Link.
    /// </summary>
    /// <param name="specifier">The ActionConfigure Request specifier</param>
    public void InfoRequest(InfoRequestConfigureSpecifier specifier)
    {
        // InfoRequest only logs and sends no response, so it has no matching completion callback.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("UnsolicitedUI InforRequest received: ");
        // ActionId and CallSequenceNumber are read through BaseRequestConfigureSpecifier. A null
        // specifier throws here before anything is logged.
        sb.AppendLine(String.Format("\tActionId: {0}", ((BaseRequestConfigureSpecifier)specifier).ActionId));
        sb.AppendLine(String.Format("\tCallSequenceNumber: {0}", ((BaseRequestConfigureSpecifier)specifier).CallSequenceNumber));

        // String.Format turns the builder into the message text. Each AppendLine leaves a line
        // break, including one after the last field.
        LogEntry CurrentEntry = new LogEntry(String.Format("{0}", sb), new List<string> { "General", "ConfigurationManager", "TransferConfig", ((BaseRequestConfigureSpecifier)specifier).Id.ToString() }, System.Diagnostics.TraceEventType.Information);
        _logDestination.Log(CurrentEntry);
    }

    #endregion

    #region InputRequest

    /// <summary>
    /// Triggered when the host sends an InputRequest via
    /// Com-Link. An auto-abort response is sent.
    /// </summary>
    /// <param name="specifier">The ActionConfigure Request specifier</param>
    public void InputRequest(InputRequestConfigureSpecifier specifier)
    {
        // The request is logged before the response is started, so it is recorded even if
        // BeginRespondAction throws.
        LogEntry CurrentEntry = new LogEntry("UnsolicitedUI InputRequest received. Sending an auto-abort response.", new List<string> { "General", "ConfigurationManager", "TransferConfig", ((BaseRequestConfigureSpecifier)specifier).Id.ToString() }, System.Diagnostics.TraceEventType.Information);
        _logDestination.Log(CurrentEntry);

        //Provide the auto-abort response
        InputConfigureResponse response = new InputConfigureResponse(Velledex.CCS.Common.Actions.AbortTypeEnum.Auto, null);

        // The abort carries a null input value. The specifier is the async state that
        // OnInputRequest casts back.
        specifier.ResponseCallback.BeginRespondAction(response, new AsyncCallback(OnInputRequest), specifier);
    }

    /// <summary>
    /// This is the callback method for the InputRequest InputConfigureResponse.EndRespondAction 
    /// call made in the InputRequest.
    /// </summary>
    /// <param name="result">The status of the action for use by the sender of the InputConfigureResponse</param>
    private void OnInputRequest(IAsyncResult result)
    {
        Status status = null;
        LogEntry CurrentEntry = null;
        // The cast is outside the try block, so a state object of another type throws out of the
        // callback.
        InputRequestConfigureSpecifier specifier = (InputRequestConfigureSpecifier)result.AsyncState;

        try
        {
            //InputRequest InputConfigureResponse.EndRespondAction
            if (specifier != null)
            {
                // This completes the BeginRespondAction call from InputRequest and needs that
                // call's IAsyncResult.
                status = specifier.ResponseCallback.EndRespondAction(result);

                if (!status.IsSuccessful)
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI DelayMessageRequest Abort InputConfigureResponse failed.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
                    CurrentEntry.ExtendedProperties.Add("Status", status);
                    _logDestination.Log(CurrentEntry);
                }
                else
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI InputRequest Abort InputConfigureResponse was successfully sent.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Information);
                    _logDestination.Log(CurrentEntry);
                }
            }
        }
        catch (Exception e)
        {
            // A null specifier turns the Id tag into a null entry, so the catch block does not
            // throw again.
            CurrentEntry = new LogEntry("An exception occurred while processing the callback for the UnsolicitedUI DelayMessageRequest InputConfigureResponse.EndRespondAction", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier == null ? null : specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
            CurrentEntry.ExtendedProperties.Add("Exception", e);
            _logDestination.Log(CurrentEntry);
        }

    }

    #endregion

    #region ParameterInputRequest

    /// <summary>
    /// Triggered when the host sends an ParameterInputRequest via
    /// Com-Link. An abort response is sent.
    /// </summary>
    /// <param name="specifier">The ActionConfigure Request specifier</param>
    public void ParameterInputRequest(ParameterInputRequestConfigureSpecifier specifier)
    {
        // The request is logged before the response is started, so it is recorded even if
        // BeginRespondAction throws.
        LogEntry CurrentEntry = new LogEntry("UnsolicitedUI ParameterInputRequest received. Sending an auto-abort response.", new List<string> { "General", "ConfigurationManager", "TransferConfig", ((BaseRequestConfigureSpecifier)specifier).Id.ToString() }, System.Diagnostics.TraceEventType.Information);
        _logDestination.Log(CurrentEntry);

        //Provide the abort response
        ParameterInputActionConfigureResponse response = new ParameterInputActionConfigureResponse(Velledex.CCS.Common.Actions.ParameterInputActionResponseCode.Abort);

        // This abort uses ParameterInputActionResponseCode.Abort rather than AbortTypeEnum.Auto.
        // The specifier is the async state that OnParameterInputRequest casts back.
        specifier.ResponseCallback.BeginRespondAction(response, new AsyncCallback(OnParameterInputRequest), specifier);
    }

    /// <summary>
    /// This is the callback method for the ParameterInputRequest ParameterInputActionConfigureResponse.EndRespondAction 
    /// call made in the ParameterInputRequest.
    /// </summary>
    /// <param name="result">The status of the action for use by the sender of the ParameterInputRequest</param>
    private void OnParameterInputRequest(IAsyncResult result)
    {
        Status status = null;
        LogEntry CurrentEntry = null;
        // The cast is outside the try block, so a state object of another type throws out of the
        // callback.
        ParameterInputRequestConfigureSpecifier specifier = (ParameterInputRequestConfigureSpecifier)result.AsyncState;

        try
        {
            //ParameterInputRequest ParameterInputActionConfigureResponse.EndRespondAction
            if (specifier != null)
            {
                // This completes the BeginRespondAction call from ParameterInputRequest and needs
                // that call's IAsyncResult.
                status = specifier.ResponseCallback.EndRespondAction(result);

                if (!status.IsSuccessful)
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI ParameterInputRequest Abort ParameterInputActionConfigureResponse failed.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
                    CurrentEntry.ExtendedProperties.Add("Status", status);
                    _logDestination.Log(CurrentEntry);
                }
                else
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI ParameterInputRequest Abort ParameterInputActionConfigureResponse was successfully sent.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Information);
                    _logDestination.Log(CurrentEntry);
                }

            }
        }
        catch (Exception e)
        {
            // A null specifier turns the Id tag into a null entry, so the catch block does not
            // throw again.
            CurrentEntry = new LogEntry("An exception occurred while processing the callback for the UnsolicitedUI ParameterInputRequest ParameterInputActionConfigureResponse.EndRespondAction", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier == null ? null : specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
            CurrentEntry.ExtendedProperties.Add("Exception", e);
            _logDestination.Log(CurrentEntry);
        }
    }
    #endregion

    #region SelectionRequest

    /// <summary>
    /// Triggered when the host sends an SelectionRequest via
    /// Com-Link. An auto-abort response is sent.
    /// </summary>
    /// <param name="specifier">The ActionConfigure Request specifier</param>
    public void SelectionRequest(SelectionRequestConfigureSpecifier specifier)
    {
        // The request is logged before the response is started, so it is recorded even if
        // BeginRespondAction throws.
        LogEntry CurrentEntry = new LogEntry("UnsolicitedUI SelectionRequest received. Sending an auto-abort response.", new List<string> { "General", "ConfigurationManager", "TransferConfig", ((BaseRequestConfigureSpecifier)specifier).Id.ToString() }, System.Diagnostics.TraceEventType.Information);
        _logDestination.Log(CurrentEntry);

        //Provide the auto-abort response
        SelectionConfigureResponse response = new SelectionConfigureResponse(Velledex.CCS.Common.Actions.AbortTypeEnum.Auto, 0);

        // The abort is sent with a selection value of 0. The specifier is the async state that
        // OnSelectionRequest casts back.
        specifier.ResponseCallback.BeginRespondAction(response, new AsyncCallback(OnSelectionRequest), specifier);
    }

    /// <summary>
    /// This is the callback method for the SelectionRequest SelectionConfigResponse.EndRespondAction 
    /// call made in the SelectionRequest.
    /// </summary>
    /// <param name="result">The status of the action for use by the sender of the SelectionRequest</param>
    private void OnSelectionRequest(IAsyncResult result)
    {
        Status status = null;
        LogEntry CurrentEntry = null;
        // The cast is outside the try block, so a state object of another type throws out of the
        // callback.
        SelectionRequestConfigureSpecifier specifier = (SelectionRequestConfigureSpecifier)result.AsyncState;

        try
        {
            //SelectionRequest SelectionConfigureResponse.EndRespondAction
            if (specifier != null)
            {
                // This completes the BeginRespondAction call from SelectionRequest and needs that
                // call's IAsyncResult.
                status = specifier.ResponseCallback.EndRespondAction(result);

                if (!status.IsSuccessful)
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI SelectionRequest Abort SelectionConfigureResponse failed.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
                    CurrentEntry.ExtendedProperties.Add("Status", status);
                    _logDestination.Log(CurrentEntry);
                }
                else
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI SelectionRequest Abort SelectionConfigureResponse was successfully sent.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Information);
                    _logDestination.Log(CurrentEntry);
                }

            }
        }
        catch (Exception e)
        {
            // A null specifier turns the Id tag into a null entry, so the catch block does not
            // throw again.
            CurrentEntry = new LogEntry("An exception occurred while processing the callback for the UnsolicitedUI SelectionRequest SelectionConfigureResponse.EndRespondAction", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier == null ? null : specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
            CurrentEntry.ExtendedProperties.Add("Exception", e);
            _logDestination.Log(CurrentEntry);
        }

    }

    #endregion

    #region UidRequest

    /// <summary>
    /// Triggered when the host sends an UidRequest via
    /// Com-Link. An auto-abort response is sent.
    /// </summary>
    /// <param name="specifier">The ActionConfigure Request specifier</param>
    public void UidRequest(UidRequestConfigureSpecifier specifier)
    {
        // The request is logged before the response is started, so it is recorded even if
        // BeginRespondAction throws.
        LogEntry CurrentEntry = new LogEntry("UnsolicitedUI UidRequest received. Sending an auto-abort response.", new List<string> { "General", "ConfigurationManager", "TransferConfig", ((BaseRequestConfigureSpecifier)specifier).Id.ToString() }, System.Diagnostics.TraceEventType.Information);
        _logDestination.Log(CurrentEntry);

        //Provide the auto-abort response
        SelectionConfigureResponse response = new SelectionConfigureResponse(Velledex.CCS.Common.Actions.AbortTypeEnum.Auto, 0);

        // The same SelectionConfigureResponse abort with value 0 is sent here as for
        // SelectionRequest. The specifier is the async state that OnUidRequest casts back.
        specifier.ResponseCallback.BeginRespondAction(response, new AsyncCallback(OnUidRequest), specifier);
    }

    /// <summary>
    /// This is the callback method for the UidRequest SelectionConfigResponse.EndRespondAction 
    /// call made in the UidRequest.
    /// </summary>
    /// <param name="result">The status of the action for use by the sender of the UidRequest</param>
    private void OnUidRequest(IAsyncResult result)
    {
        Status status = null;
        LogEntry CurrentEntry = null;
        // The cast is outside the try block, so a state object of another type throws out of the
        // callback.
        UidRequestConfigureSpecifier specifier = (UidRequestConfigureSpecifier)result.AsyncState;

        try
        {
            //UidRequest SelectionConfigureResponse.EndRespondAction
            if (specifier != null)
            {
                // This completes the BeginRespondAction call from UidRequest and needs that call's
                // IAsyncResult.
                status = specifier.ResponseCallback.EndRespondAction(result);

                if (!status.IsSuccessful)
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI UidRequest Abort SelectionConfigureResponse failed.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
                    CurrentEntry.ExtendedProperties.Add("Status", status);
                    _logDestination.Log(CurrentEntry);
                }
                else
                {
                    CurrentEntry = new LogEntry("UnsolicitedUI UidRequest Abort SelectionConfigureResponse was successfully sent.", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Information);
                    _logDestination.Log(CurrentEntry);
                }

            }
        }
        catch (Exception e)
        {
            // A null specifier turns the Id tag into a null entry, so the catch block does not
            // throw again.
            CurrentEntry = new LogEntry("An exception occurred while processing the callback for the UidRequest SelectionRequest SelectionConfigureResponse.EndRespondAction", new List<string> { "General", "ConfigurationManager", "TransferConfig", specifier == null ? null : specifier.Id.ToString() }, System.Diagnostics.TraceEventType.Error);
            CurrentEntry.ExtendedProperties.Add("Exception", e);
            _logDestination.Log(CurrentEntry);
        }

    }

    #endregion

    #region UpdateState

    /// <summary>
    /// Logs the current Upload/Download stage reported by the action.
    /// </summary>
    /// <param name="specifier">The ActionConfigure Request specifier</param>
    public void UpdateState(UpdateStateConfigureSpecifer specifier)
    {
        // UpdateState is only logged and sends no response, so there is no completion callback for
        // it.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("UnsolicitedUI UpdateState received: ");
        sb.AppendLine(String.Format("\tActionId: {0}", ((BaseRequestConfigureSpecifier)specifier).ActionId));
        // ActionState is logged next to ActionId so each stage change can be traced per action.
        // All fields are read through BaseRequestConfigureSpecifier.
        sb.AppendLine(String.Format("\tActionState: {0}", ((BaseRequestConfigureSpecifier)specifier).ActionState));
        sb.AppendLine(String.Format("\tCallSequenceNumber: {0}", ((BaseRequestConfigureSpecifier)specifier).CallSequenceNumber));

        LogEntry CurrentEntry = new LogEntry(String.Format("{0}", sb), new List<string> { "General", "ConfigurationManager", "TransferConfig", ((BaseRequestConfigureSpecifier)specifier).Id.ToString() }, System.Diagnostics.TraceEventType.Information);
        _logDestination.Log(CurrentEntry);
    }

    #endregion

    #endregion
}

/*
 * Adapts action-request callbacks from the information-model layer to the client-facing callback
 * interface. Each handler casts the incoming specifier's ClientState to a tuple of the client's
 * callback and the client's own state object. It then builds additional action information from
 * the action context node id, action type and context bit, and calls the matching client method
 * with a new client-side specifier. That specifier carries the state object, not the tuple.
 * Input-parameter and UID requests first resolve an IParameter or IUid from a node id. Every
 * handler catches and logs any exception, and handlers whose specifier has a ResponseCallback also
 * send an abort or failure response themselves.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Internal basic wrapper for the client.
/// This allows for UID, information and other initialization messages to be handled transparently between the client
/// and the host.
/// </summary>
public class ActionRequestForwarder : Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback
{
    /// <summary>
    /// Called once per forwarded request to build the IAdditionalActionInformation handed to the
    /// client.
    /// </summary>
    private readonly IAdditionalActionInformationFactory _additionalActionInformationFactory;
    /// <summary>
    /// Used only by InputParameterRequest, to turn ParameterNodeId into an IParameter.
    /// </summary>
    private readonly IParameterFactory _parameterFactory;
    private readonly IModelContext _modelContext;
    private readonly ILogger _logger;
    /// <summary>
    /// Passed with _modelContext to every factory call; it is the only constructor argument without
    /// a null check.
    /// </summary>
    private readonly SystemId _systemId;
    /// <summary>
    /// Used only by UidRequest, to turn UidNodeId into an IUid.
    /// </summary>
    private readonly IUidProvider _uidFactory;

    /// <summary>
    /// A null dependency throws ArgumentNullException before any field is assigned, so a
    /// constructed forwarder always holds non-null factories, model context and logger.
    /// </summary>
    public ActionRequestForwarder(IModelContext modelContext,
        IUidProvider uidFactory,
        IParameterFactory parameterFactory,
        IAdditionalActionInformationFactory additionalActionInformationFactory,
        ILogger logger,
        SystemId systemId)
    {
        if (modelContext == null)
        {
            throw new ArgumentNullException(nameof(modelContext), "modelContext cannot be null");
        }
        
        if (uidFactory == null)
        {
            throw new ArgumentNullException(nameof(uidFactory), "uidFactory cannot be null");
        }
        
        if (parameterFactory == null)
        {
            throw new ArgumentNullException(nameof(parameterFactory), "parameterFactory cannot be null");
        }
        
        if (additionalActionInformationFactory == null)
        {
            throw new ArgumentNullException(nameof(additionalActionInformationFactory), "additionalActionInformationFactory cannot be null");
        }
        
        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger), "logger cannot be null");
        }

        _uidFactory = uidFactory;
        _logger = logger;
        _systemId = systemId;
        _modelContext = modelContext;
        _additionalActionInformationFactory = additionalActionInformationFactory;
        _parameterFactory = parameterFactory;
    }
    
    /// <see cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback"/>
    public void UpdateState(UpdateStateSpecifer imsSpecifier)
    {
        // Any failure inside the try is caught and logged, so the exception never reaches the
        // caller of this callback.
        try
        {
            // The cast requires ClientState to be exactly Tuple<client callback, object>; another
            // type throws InvalidCastException, and a null state makes the Item1 access throw
            // NullReferenceException. Both land in the catch below.
            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object> clientState = (Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>)imsSpecifier.ClientState;

            // Built per call from the action context node id, action type and context bit, so each
            // client callback sees fresh information for that action.
            IAdditionalActionInformation additionalActionInformation =
                _additionalActionInformationFactory.CreateAdditionalActionInformation(imsSpecifier.ActionContextNodeId, imsSpecifier.ActionType, imsSpecifier.ActionContextBit, _modelContext, _systemId);

            // Id, call sequence number and action state are copied unchanged; Item2, the client's
            // own state object, replaces the tuple so the client gets back exactly what it stored.
            clientState.Item1.UpdateState(new Velledex.CCS.Client.Interfaces.Specifiers.UpdateStateSpecifer(imsSpecifier.ActionId,
                imsSpecifier.CallSequenceNumber, imsSpecifier.ActionState, clientState.Item2,
                additionalActionInformation));

        }
        catch (Exception e)
        {
            // UpdateState has no response callback, so a failure is only logged and the method
            // returns normally.
            LogEntry logEntry = new LogEntry("An Exception occurred while attempting an UpdateState to the Host.",
                new List<string>() { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } },
                System.Diagnostics.TraceEventType.Error);
            _logger.Log(logEntry);
        }
    }

    /// <see cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback"/>
    public void AcknowledgementRequest(AcknowledgementRequestSpecifier imsSpecifier)
    {
        try
        {
            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object> clientState = (Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>)imsSpecifier.ClientState;

            IAdditionalActionInformation additionalActionInformation =
                _additionalActionInformationFactory.CreateAdditionalActionInformation(imsSpecifier.ActionContextNodeId, imsSpecifier.ActionType, imsSpecifier.ActionContextBit, _modelContext, _systemId);

            // Prompt and ResponseCallback pass through unchanged, so on success the client answers
            // the host through the same callback object.
            clientState.Item1.AcknowledgementRequest(new Velledex.CCS.Client.Interfaces.Specifiers.AcknowledgementRequestSpecifier(imsSpecifier.ActionId,
                imsSpecifier.CallSequenceNumber, imsSpecifier.ActionState, clientState.Item2, imsSpecifier.Prompt,
                imsSpecifier.ResponseCallback, additionalActionInformation));
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("An Exception occurred while attempting an AcknowledgementRequest to the Host.",
                new List<string>() { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } },
                System.Diagnostics.TraceEventType.Error);
            _logger.Log(logEntry);

            // On failure the forwarder itself answers with a NonUserAbort SimpleActionResponse.
            // The completion callback is an empty lambda and EndRespondAction follows at once, so
            // the response finishes before this method returns. These calls sit outside the try,
            // so an exception from them, or a null ResponseCallback, escapes the method.
            IAsyncResult result = imsSpecifier.ResponseCallback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.NonUserAbort), (t) => { }, null);
            imsSpecifier.ResponseCallback.EndRespondAction(result);
        }
    }

    /// <see cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback"/>
    public void DelayRequest(DelayRequestSpecifier imsSpecifier)
    {
        try
        {
            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object> clientState = (Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>)imsSpecifier.ClientState;

            IAdditionalActionInformation additionalActionInformation =
                _additionalActionInformationFactory.CreateAdditionalActionInformation(imsSpecifier.ActionContextNodeId, imsSpecifier.ActionType, imsSpecifier.ActionContextBit, _modelContext, _systemId);

            // Like AcknowledgementRequest, plus the request's Time value, passed through
            // untouched.
            clientState.Item1.DelayRequest(new Velledex.CCS.Client.Interfaces.Specifiers.DelayRequestSpecifier(imsSpecifier.ActionId, imsSpecifier.CallSequenceNumber,
                imsSpecifier.ActionState, clientState.Item2, imsSpecifier.Prompt, imsSpecifier.Time, imsSpecifier.ResponseCallback, additionalActionInformation));
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("An Exception occurred while attempting an DelayRequest to the Host.",
                new List<string>() { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } },
                System.Diagnostics.TraceEventType.Error);
            _logger.Log(logEntry);

            // Failure is answered the same way as in AcknowledgementRequest, with a NonUserAbort
            // SimpleActionResponse.
            IAsyncResult result = imsSpecifier.ResponseCallback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.NonUserAbort), (t) => { }, null);
            imsSpecifier.ResponseCallback.EndRespondAction(result);
        }
    }

    /// <see cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback"/>
    public void InfoRequest(InfoRequestSpecifier imsSpecifier)
    {
        try
        {
            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object> clientState = (Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>)imsSpecifier.ClientState;

            IAdditionalActionInformation additionalActionInformation =
                _additionalActionInformationFactory.CreateAdditionalActionInformation(imsSpecifier.ActionContextNodeId, imsSpecifier.ActionType, imsSpecifier.ActionContextBit, _modelContext, _systemId);

            // Carries Prompt and PromptUpdate but no response callback, so the client cannot
            // answer an InfoRequest.
            clientState.Item1.InfoRequest(new Velledex.CCS.Client.Interfaces.Specifiers.InfoRequestSpecifier(imsSpecifier.ActionId, imsSpecifier.CallSequenceNumber,
                imsSpecifier.ActionState, clientState.Item2, imsSpecifier.Prompt, imsSpecifier.PromptUpdate, additionalActionInformation));
        }
        catch (Exception e)
        {
            // As in UpdateState, failure is only logged because there is no callback to answer.
            LogEntry logEntry = new LogEntry("An Exception occurred while attempting an InfoRequest to the Host.",
                new List<string>() { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } },
                System.Diagnostics.TraceEventType.Error);
            _logger.Log(logEntry);
        }
    }

    /// <see cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback"/>
    public void InputLocalRequest(InputLocalRequestSpecifier imsSpecifier)
    {
        try
        {
            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object> clientState = (Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>)imsSpecifier.ClientState;

            IAdditionalActionInformation additionalActionInformation =
                _additionalActionInformationFactory.CreateAdditionalActionInformation(imsSpecifier.ActionContextNodeId, imsSpecifier.ActionType, imsSpecifier.ActionContextBit, _modelContext, _systemId);

            // InitialValue is forwarded as given, for the client to present or edit.
            clientState.Item1.InputLocalRequest(new Velledex.CCS.Client.Interfaces.Specifiers.InputLocalRequestSpecifier(imsSpecifier.ActionId, imsSpecifier.CallSequenceNumber,
                imsSpecifier.ActionState, clientState.Item2,
                imsSpecifier.Prompt, imsSpecifier.InitialValue, imsSpecifier.ResponseCallback, additionalActionInformation));
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("An Exception occurred while attempting an InputLocalRequest to the Host.",
                new List<string>() { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } },
                System.Diagnostics.TraceEventType.Error);
            _logger.Log(logEntry);
            // The failure response is an InputLocalResponse with NonUserAbort and a null value,
            // not a SimpleActionResponse.
            IAsyncResult result = imsSpecifier.ResponseCallback.BeginRespondAction(new InputLocalResponse(AbortTypeEnum.NonUserAbort, null), (t) => { }, null);
            imsSpecifier.ResponseCallback.EndRespondAction(result);
        }
    }

    /// <see cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback"/>
    public void InputParameterRequest(InputParameterRequestSpecifier imsSpecifier)
    {
        try
        {
            // The parameter is resolved before the ClientState cast, so a failure to resolve
            // ParameterNodeId is also caught and answered with a failure response.
            IParameter parameter = _parameterFactory.CreateParameterFromNodeId(imsSpecifier.ParameterNodeId, _modelContext, _systemId);

            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object> clientState = (Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>)imsSpecifier.ClientState;

            IAdditionalActionInformation additionalActionInformation =
                _additionalActionInformationFactory.CreateAdditionalActionInformation(imsSpecifier.ActionContextNodeId, imsSpecifier.ActionType, imsSpecifier.ActionContextBit, _modelContext, _systemId);

            // The client receives the resolved IParameter, not the raw ParameterNodeId.
            clientState.Item1.InputParameterRequest(new Velledex.CCS.Client.Interfaces.Specifiers.InputParameterRequestSpecifier(imsSpecifier.ActionId, imsSpecifier.CallSequenceNumber,
                imsSpecifier.ActionState, clientState.Item2, imsSpecifier.Prompt,
                parameter, imsSpecifier.ResponseCallback, additionalActionInformation));
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("An Exception occurred while attempting an InputParameterRequest to the Host.",
                new List<string>() { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } },
                System.Diagnostics.TraceEventType.Error);
            _logger.Log(logEntry);
            // Failure here uses a ParameterInputActionResponse with code VariableActionFailed
            // rather than an abort type.
            IAsyncResult result = imsSpecifier.ResponseCallback.BeginRespondAction(new ParameterInputActionResponse(ParameterInputActionResponseCode.VariableActionFailed), (t) => { }, null);
            imsSpecifier.ResponseCallback.EndRespondAction(result);
        }
    }

    /// <see cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback"/>
    public void SelectionRequest(SelectionRequestSpecifier imsSpecifier)
    {
        try
        {
            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object> clientState = (Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>)imsSpecifier.ClientState;

            IAdditionalActionInformation additionalActionInformation =
                _additionalActionInformationFactory.CreateAdditionalActionInformation(imsSpecifier.ActionContextNodeId, imsSpecifier.ActionType, imsSpecifier.ActionContextBit, _modelContext, _systemId);

            // Selections is forwarded as received from the host.
            clientState.Item1.SelectionRequest(new Velledex.CCS.Client.Interfaces.Specifiers.SelectionRequestSpecifier(imsSpecifier.ActionId,
                imsSpecifier.CallSequenceNumber, imsSpecifier.ActionState,
                clientState.Item2, imsSpecifier.Prompt, imsSpecifier.Selections, imsSpecifier.ResponseCallback,additionalActionInformation));
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("An Exception occurred while attempting an SelectionRequest to the Host.",
                new List<string>() { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } },
                System.Diagnostics.TraceEventType.Error);
            _logger.Log(logEntry);

            // The failure response is a SelectionResponse built from NonUserAbort and a second
            // argument of 0.
            IAsyncResult result = imsSpecifier.ResponseCallback.BeginRespondAction(new SelectionResponse(AbortTypeEnum.NonUserAbort,0), (t) => { }, null);
            imsSpecifier.ResponseCallback.EndRespondAction(result);
        }
    }

    /// <see cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback"/>
    public void UidRequest(UidRequestSpecifier imsSpecifier)
    {
        try
        {
            // The UID is resolved before the cast, so a bad UidNodeId is answered with the failure
            // response below.
            IUid uid = _uidFactory.CreateUidFromNodeId(imsSpecifier.UidNodeId, _modelContext, _systemId);

            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object> clientState = (Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>)imsSpecifier.ClientState;

            IAdditionalActionInformation additionalActionInformation =
                _additionalActionInformationFactory.CreateAdditionalActionInformation(imsSpecifier.ActionContextNodeId, imsSpecifier.ActionType, imsSpecifier.ActionContextBit, _modelContext, _systemId);

            // Buttons pass through unchanged, together with the resolved IUid.
            clientState.Item1.UidRequest(new Velledex.CCS.Client.Interfaces.Specifiers.UidRequestSpecifier(imsSpecifier.ActionId,
                imsSpecifier.CallSequenceNumber, imsSpecifier.ActionState,
                clientState.Item2, uid, imsSpecifier.Buttons, imsSpecifier.ResponseCallback,additionalActionInformation));
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("An Exception occurred while attempting an UidRequest to the Host.",
                new List<string>() { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } },
                System.Diagnostics.TraceEventType.Error);
            _logger.Log(logEntry);

            // A UID failure is answered with the same SelectionResponse shape as SelectionRequest
            // uses.
            IAsyncResult result = imsSpecifier.ResponseCallback.BeginRespondAction(new SelectionResponse(AbortTypeEnum.NonUserAbort,0), (t) => { }, null);
            imsSpecifier.ResponseCallback.EndRespondAction(result);
        }
    }
}

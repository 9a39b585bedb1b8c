/*
 * Keeps, for each device system id and view, a registered callback context for unsolicited UI
 * actions and a cached configuration manager, and serves the action requests that come back
 * through the configure callback. GetConfigurationManager creates a manager on first use. Before
 * that, it ensures a callback context exists for the context reference, which GetState registers
 * with a default callback if absent. It then passes this instance and an ActionRequestInfo as
 * client state. Each request handler later casts that client state back, resolves the action node
 * under the device view, builds an ActionRequestContext and hands it to the base class. One lock
 * guards both dictionaries, and the unregister and remove methods drop entries by system id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.DeviceViewIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation.Actions;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Acts both as the configure callback given to the configuration factory and as the response
/// handler passed into the base class's UID and parameter-input processing.
/// </summary>
public class UnsolicitedUiActionManager : ActionRequestHandlerBase, IUnsolicitedUiActionManager, IUnsolicitedUiDeviceActionManager, IActionResponseHandler, IActionConfigureCallback
{
    /// <summary>
    /// Guards both dictionaries. GetConfigurationManager holds it while calling GetState, which
    /// locks again and calls RegisterUnsolicitedUiActionCallback, which locks a third time; C#
    /// locks are reentrant on the same thread, so this nesting does not deadlock.
    /// </summary>
    private readonly object _lock = new object();
    private readonly ILogger _logger;
    private readonly IReferenceStore _referenceStore;
    private readonly IConfigurationFactory _configurationFactory;
    private readonly INodeRegistry _nodeRegistry;
    /// <summary>
    /// Keyed by system id plus view name or context reference. Each entry holds the callback,
    /// client state and call context used to reach the UI for that device view. It is a plain
    /// Dictionary, so every access must go through _lock.
    /// </summary>
    private readonly IDictionary<DeviceViewIdentifier, ActionRequestContext3> _uiActionCallbackDict;
    /// <summary>
    /// Keyed by system id plus the view's runtime type name, not the context reference, so two
    /// views of the same type on one device share one manager.
    /// </summary>
    private readonly Dictionary<DeviceViewIdentifier, IConfigurationManager> _configurationManagerDict;
    private readonly IActionRequestCallbackFactory _actionRequestCallbackFactory;
    private readonly IUserContextFactory _userContextFactory;

    public UnsolicitedUiActionManager(ILogger logger, IPrivateThreadPool2 privateThreadPool, IResponseCallbackFactory responseCallbackFactory, 
        IReferenceStore referenceStore, INotificationService notifier, IConfigurationFactory configurationFactory, INodeRegistry nodeRegistry, IActionRequestCallbackFactory actionRequestCallbackFactory, 
        IUserContextFactory userContextFactory)
        : base(logger, privateThreadPool, responseCallbackFactory, referenceStore, notifier)
    {
        _logger = logger;
        _referenceStore = referenceStore;
        _configurationFactory = configurationFactory;
        _nodeRegistry = nodeRegistry;
        _configurationManagerDict = new Dictionary<DeviceViewIdentifier, IConfigurationManager>();
        _actionRequestCallbackFactory = actionRequestCallbackFactory;
        _userContextFactory = userContextFactory;
        _uiActionCallbackDict = new Dictionary<DeviceViewIdentifier, ActionRequestContext3>();
    }

    /// <summary>
    /// Adds a callback context for the specifier's identifier. A duplicate key yields a failed
    /// Status with UnsolicitedActionCallbackIsAlreadyRegistered and leaves the existing entry in
    /// place. Success yields a successful Status with a null code. Any exception is logged and
    /// returned as a failed status rather than rethrown.
    /// </summary>
    public Status RegisterUnsolicitedUiActionCallback(RegisterUnsolicitedUiActionCallbackSpecifier specifier)
    {
        Status result;

        try
        {
            lock (_lock)
            {
                // The check and the Add happen under one lock, so two registrations for the same
                // key cannot both pass the check.
                if (_uiActionCallbackDict.ContainsKey(specifier.DeviceViewIdentifier))
                {
                    result = new Status(StatusCodes.InformationModelStatus.UnsolicitedActionCallbackIsAlreadyRegistered, default(StatusType), false);
                }
                else
                {
                    _uiActionCallbackDict.Add(specifier.DeviceViewIdentifier, new ActionRequestContext3
                    {
                        Callback = specifier.ActionRequestCallback,
                        State = specifier.ClientState,
                        Context = specifier.Context
                    });
                    result = new Status(null, default(StatusType), true);
                }
            }
        }
        catch (Exception ex)
        {
            // Failure here carries the default status code, not the duplicate-registration code,
            // so callers can tell the two failures apart.
            result = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
            var logEntry = new LogEntry("Unhandled exception occurred while executing RegisterUnsolicitedUiActionCallback().", new[] { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }

        return result;
    }

    /// <summary>
    /// Removes every callback entry whose SystemId matches, across all views of that device. A
    /// system id with no entries leaves the dictionary unchanged.
    /// </summary>
    public void UnregisterUnsolicitedUiActionCallback(SystemId systemId)
    {

        lock (_lock)
        {
            // The keys are copied to a list first so entries can be removed inside the loop.
            // Removing while enumerating the dictionary's own Keys would throw.
            var removeDeviceViewIdentifierList = _uiActionCallbackDict.Keys.ToList();

            foreach (var deviceViewIdentifier in removeDeviceViewIdentifierList)
            {
                if (deviceViewIdentifier.SystemId == systemId)
                {
                    _uiActionCallbackDict.Remove(deviceViewIdentifier);
                }
            }
        }
    }

    /// <summary>
    /// Returns the cached manager for the view, or creates one through the configuration factory.
    /// The lock is held across creation, so concurrent callers for the same view cannot both create
    /// a manager. If creation fails, a StatusException is thrown and nothing is cached, so the next
    /// call tries again.
    /// </summary>
    public IConfigurationManager GetConfigurationManager(IView view, string contextReference, CallContext context)
    {
        IConfigurationManager result;
        // The key uses the full type name from ToString(), whereas the error message below uses
        // the short Name.
        var deviceViewIdentifier = new DeviceViewIdentifier(view.SystemId, view.GetType().ToString());
        lock (_lock)
        {
            if (_configurationManagerDict.ContainsKey(deviceViewIdentifier))
            {
                result = _configurationManagerDict[deviceViewIdentifier];
            }
            else
            {
                // The callback context is keyed by contextReference rather than the view type. Its
                // ViewBrowseName later becomes the reference name that GetNode follows from the
                // device node.
                var contextDeviceViewIdentifier = new DeviceViewIdentifier(view.SystemId, contextReference);

                // May register a default callback as a side effect, so asking for a manager also
                // makes the device view able to receive unsolicited requests.
                var state = GetState(contextDeviceViewIdentifier, context);
                var clientState = new ActionRequestInfo
                {
                    RequestContext = state,
                    DeviceView = contextDeviceViewIdentifier
                };
                // This instance is passed as the configure callback and clientState travels as client
                // state. The request handlers below cast ClientState back to ActionRequestInfo, so
                // this object type must stay in sync with them.
                var createConfigurationSpecifier = new CreateConfigurationSpecifier(view, context, this, clientState);

                var createConfigurationResult = _configurationFactory.CreateConfiguration(createConfigurationSpecifier);

                if (!createConfigurationResult.Status.IsSuccessful)
                {
                    throw new StatusException(createConfigurationResult.Status,
                    $"Could not create Configuration Manager for Device: {view.SystemId} having view: {view.GetType().Name}");
                }
                result = createConfigurationResult.ConfigurationManager;
                // Stored only after a successful result, since a failure has already thrown.
                _configurationManagerDict[deviceViewIdentifier] = result;
            }

        }

        return result;
    }

    /// <summary>
    /// Removes all cached managers for the system id and returns them, or an empty list when none
    /// match. The callback contexts are left untouched; UnregisterUnsolicitedUiActionCallback
    /// removes those separately.
    /// </summary>
    public List<IConfigurationManager> RemoveConfigurationManagers(SystemId systemId)
    {
        var removedConfigurationManagers = new List<IConfigurationManager>();
        lock (_lock)
        {
            var removeDeviceViewIdentifierList = _configurationManagerDict.Keys.ToList();
            foreach (var deviceViewIdentifier in removeDeviceViewIdentifierList)
            {
                if (deviceViewIdentifier.SystemId == systemId)
                {
                    removedConfigurationManagers.Add(_configurationManagerDict[deviceViewIdentifier]);
                    _configurationManagerDict.Remove(deviceViewIdentifier);
                }
            }
        }
        return removedConfigurationManagers;
    }
    /// <summary>
    /// Returns the callback context for the identifier. When the context is missing, it first
    /// registers one built from the callback factory, with null client state and the given call
    /// context. The Status returned by registration is not checked here. If the entry is still
    /// absent, the indexer below throws, and that exception, or any factory exception, is replaced
    /// by a StatusException with UnregisteredUnsolicitedActionCallback.
    /// </summary>
    private ActionRequestContext3 GetState(DeviceViewIdentifier deviceViewIdentifier, CallContext context)
    {
        ActionRequestContext3 state;
        lock (_lock)
        {

            try
            {
                if (!(_uiActionCallbackDict.ContainsKey(deviceViewIdentifier)))
                {
                    var unsolicitedActionCallback = _actionRequestCallbackFactory.CreateUnsolicitedActionRequestCallback();
                    var registerUnsolicitedUiActionCallbackSpecifier = new RegisterUnsolicitedUiActionCallbackSpecifier(deviceViewIdentifier, unsolicitedActionCallback, null, context);
                    RegisterUnsolicitedUiActionCallback(registerUnsolicitedUiActionCallbackSpecifier);
                }

                // Throws KeyNotFoundException if registration did not add the entry; that case is
                // handled by the catch below.
                state = _uiActionCallbackDict[deviceViewIdentifier];
            }
            catch (Exception)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.UnregisteredUnsolicitedActionCallback, default(StatusType), false), $"Unsolicited UI Action Callback is not registered for device SystemId [{deviceViewIdentifier.SystemId}] and View [{deviceViewIdentifier.ViewBrowseName}].");
            }
        }

        return state;
    }

    /// <summary>
    /// Forwards an action state update to the base class with a request context built from the
    /// registered callback, its state and call context, and the resolved action node. Only after
    /// the base has processed the update are Completed and Aborted states passed on to the node's
    /// OnCompletion. Other states leave the node running.
    /// </summary>
    public void UpdateState(UpdateStateConfigureSpecifer specifier)
    {

        // The cast throws InvalidCastException if the configuration was not created by
        // GetConfigurationManager, since only that path puts an ActionRequestInfo in the client
        // state.
        var clientState = (ActionRequestInfo)specifier.ClientState;
        var registeredCallback = clientState.RequestContext;
        var actionNode = GetNode(clientState, specifier.ActionId.ActionIdString, specifier.ActionType, registeredCallback.Context);
        var requestContext = new ActionRequestContext(clientState.DeviceView.SystemId, actionNode, registeredCallback.Context, registeredCallback.Callback, registeredCallback.State, specifier.ActionId, specifier.ActionContextReference);
        base.ProcessUpdateState(specifier, requestContext);

        if ((specifier.ActionState == ActionStateEnum.Completed)
        || (specifier.ActionState == ActionStateEnum.Aborted))
        {
            actionNode.OnCompletion(registeredCallback.Context);
        }
    }


    /// <summary>
    /// Follows the same steps as UpdateState for acknowledgement requests, with no completion
    /// handling.
    /// </summary>
    public void AcknowledgementRequest(AcknowledgementRequestConfigureSpecifier specifier)
    {
        var clientState = (ActionRequestInfo)specifier.ClientState;
        var registeredCallback = clientState.RequestContext;
        var requestContext = new ActionRequestContext(clientState.DeviceView.SystemId, GetNode(clientState, specifier.ActionId.ActionIdString, specifier.ActionType, registeredCallback.Context), registeredCallback.Context, registeredCallback.Callback, registeredCallback.State, specifier.ActionId, specifier.ActionContextReference);
        base.ProcessAcknowledgementRequest(specifier, requestContext);
    }

    /// <summary>
    /// Builds the same request context as the other handlers and passes it to the base class's
    /// info-request processing.
    /// </summary>
    public void InfoRequest(InfoRequestConfigureSpecifier specifier)
    {
        var clientState = (ActionRequestInfo)specifier.ClientState;
        var registeredCallback = clientState.RequestContext;
        var requestContext = new ActionRequestContext(clientState.DeviceView.SystemId, GetNode(clientState, specifier.ActionId.ActionIdString, specifier.ActionType, registeredCallback.Context), registeredCallback.Context, registeredCallback.Callback, registeredCallback.State, specifier.ActionId, specifier.ActionContextReference);
        base.ProcessInfoRequest(specifier, requestContext);
    }

    /// <summary>
    /// Builds the same request context and passes it to the base class's selection-request
    /// processing. The answer comes back through BeginSelectionResponse.
    /// </summary>
    public void SelectionRequest(SelectionRequestConfigureSpecifier specifier)
    {
        var clientState = (ActionRequestInfo)specifier.ClientState;
        var registeredCallback = clientState.RequestContext;
        var requestContext = new ActionRequestContext(clientState.DeviceView.SystemId, GetNode(clientState, specifier.ActionId.ActionIdString, specifier.ActionType, registeredCallback.Context), registeredCallback.Context, registeredCallback.Callback, registeredCallback.State, specifier.ActionId, specifier.ActionContextReference);
        base.ProcessSelectionRequest(specifier, requestContext);
    }

    /// <summary>
    /// Builds the same request context for an input request and passes it to the base class.
    /// </summary>
    public void InputRequest(InputRequestConfigureSpecifier specifier)
    {
        var clientState = (ActionRequestInfo)specifier.ClientState;
        var registeredCallback = clientState.RequestContext;
        var requestContext = new ActionRequestContext(clientState.DeviceView.SystemId, GetNode(clientState, specifier.ActionId.ActionIdString, specifier.ActionType, registeredCallback.Context), registeredCallback.Context, registeredCallback.Callback, registeredCallback.State, specifier.ActionId, specifier.ActionContextReference);
        base.ProcessInputRequest(specifier, requestContext);
    }

    /// <summary>
    /// Builds the same request context for a delay-message request and passes it to the base class.
    /// </summary>
    public void DelayMessageRequest(DelayMessageRequestConfigureSpecifier specifier)
    {
        var clientState = (ActionRequestInfo)specifier.ClientState;
        var registeredCallback = clientState.RequestContext;
        var requestContext = new ActionRequestContext(clientState.DeviceView.SystemId, GetNode(clientState, specifier.ActionId.ActionIdString, specifier.ActionType, registeredCallback.Context), registeredCallback.Context, registeredCallback.Callback, registeredCallback.State, specifier.ActionId, specifier.ActionContextReference);
        base.ProcessDelayMessageRequest(specifier, requestContext);
    }

    /// <summary>
    /// Unlike the plain request handlers, this passes this instance to ProcessUidRequest as a third
    /// argument.
    /// </summary>
    public void UidRequest(UidRequestConfigureSpecifier specifier)
    {
        var clientState = (ActionRequestInfo)specifier.ClientState;
        var registeredCallback = clientState.RequestContext;
        var requestContext = new ActionRequestContext(clientState.DeviceView.SystemId, GetNode(clientState, specifier.ActionId.ActionIdString, specifier.ActionType, registeredCallback.Context), registeredCallback.Context, registeredCallback.Callback, registeredCallback.State, specifier.ActionId, specifier.ActionContextReference);
        ProcessUidRequest(specifier, requestContext, this);
    }

    /// <summary>
    /// Also passes this instance to the base class. The parameter-input answer is handled by
    /// BeginParameterInputResponse.
    /// </summary>
    public void ParameterInputRequest(ParameterInputRequestConfigureSpecifier specifier)
    {
        var clientState = (ActionRequestInfo)specifier.ClientState;
        var registeredCallback = clientState.RequestContext;
        var requestContext = new ActionRequestContext(clientState.DeviceView.SystemId, GetNode(clientState, specifier.ActionId.ActionIdString, specifier.ActionType, registeredCallback.Context), registeredCallback.Context, registeredCallback.Callback, registeredCallback.State, specifier.ActionId, specifier.ActionContextReference);
        ProcessParameterInputRequest(specifier, requestContext, this);
    }

    /// <summary>
    /// Goes from the device node, found by system id, through the reference named by ViewBrowseName
    /// to the view's root node. It then adds an action reference built from actionIdString and
    /// actionType to the reference store, and follows the root node's reference named
    /// actionIdString to the ActionNode. A handler on the node's Completed event removes that
    /// reference again. Each call adds another handler.
    /// </summary>
    private ActionNode GetNode(ActionRequestInfo requestInfo, string actionIdString, ActionTypeEnum actionType, CallContext context)
    {
        //First, get the node located at the deviceIdentifier
        var reference = _nodeRegistry.GetNodeBySystemId(requestInfo.DeviceView.SystemId).GetReference(requestInfo.DeviceView.ViewBrowseName, context);
        var deviceRootNode = _nodeRegistry.GetNode(reference.Target.NodeId);

        var metaData = new ActionNodeDescriptor(actionIdString, actionType);
        // This reference is added before the lookup below, which searches the root node's
        // references by actionIdString.
        _referenceStore.AddReference(deviceRootNode, metaData);

        //Finally, Get the reference of the Action Node, and get the node from the node manager
        var actionReference = deviceRootNode.GetReference(actionIdString, context);
        // The cast throws InvalidCastException if the target node is not an ActionNode.
        var actionNode = (ActionNode)_nodeRegistry.GetNode(actionReference.Target.NodeId);

        // The lambda captures the root node and the action node, so the reference is removed by
        // the action node's browse name under that root once the action completes.
        actionNode.Completed += (sender, args) =>
        {
            _referenceStore.RemoveReferenceByName(deviceRootNode.NodeId, actionNode.BrowseName);
        };

        return actionNode;
    }

    /// <summary>
    /// Wraps the caller's AsyncCallback and state in an AsyncResult&lt;Status&gt; inside a
    /// SelectionActionContext. It returns whatever the base class's RespondSelectionConfiguration
    /// returns, following the Begin/End asynchronous pattern.
    /// </summary>
    public IAsyncResult BeginSelectionResponse(SelectionResponse response, ISelectionResponseConfigureCallback configureCallback, INode node, string actionName, ActionId actionId, AsyncCallback callback, object asyncState)
    {
        var selectionContext = new SelectionActionContext(new AsyncResult<Status>(callback, asyncState), actionId, response, configureCallback, node, actionName);
        return RespondSelectionConfiguration(selectionContext);
    }

    /// <summary>
    /// Same as BeginSelectionResponse, but for parameter-input responses through
    /// RespondParameterInputConfiguration.
    /// </summary>
    public IAsyncResult BeginParameterInputResponse(ParameterInputActionResponse response, IParameterInputActionResponseConfigureCallback configureCallback, INode node, string actionName, ActionId actionId, AsyncCallback callback, object asyncState)
    {
        var parameterInputContext = new ParameterInputActionContext(new AsyncResult<Status>(callback, asyncState), actionId, response, configureCallback, node, actionName);
        return RespondParameterInputConfiguration(parameterInputContext);
    }

}

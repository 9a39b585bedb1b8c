using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Hands the client's selection response on to the configuration as a selection configure response.
/// </summary>
public class SelectionResponseCallback : ISelectionResponseCallback
{
    private readonly ISelectionResponseConfigureCallback configureCallback;

    public SelectionResponseCallback(ISelectionResponseConfigureCallback configureCallback, ILogger logger)
    {
        this.configureCallback = configureCallback;
    }

    public IAsyncResult BeginRespondAction(SelectionResponse actionResponse, AsyncCallback callback, object state) =>
        configureCallback.BeginRespondAction(new SelectionConfigureResponse(actionResponse.Abort, actionResponse.Index), callback, state);

    public Status EndRespondAction(IAsyncResult ar) => configureCallback.EndRespondAction(ar);
}

/// <summary>
/// Hands the client's selection response for an action on a node to the action's response handler,
/// which answers the configuration through the configure callback.
/// </summary>
public class SelectionNodeResponseCallback : ISelectionResponseCallback
{
    private readonly ISelectionResponseConfigureCallback configureCallback;
    private readonly IActionResponseHandler handler;
    private readonly INode node;
    private readonly string name;
    private readonly ActionId actionId;

    public SelectionNodeResponseCallback(ISelectionResponseConfigureCallback configureCallback, IActionResponseHandler handler, INode node, string name, ActionId actionId, ILogger logger)
    {
        this.configureCallback = configureCallback;
        this.handler = handler;
        this.node = node;
        this.name = name;
        this.actionId = actionId;
    }

    public IAsyncResult BeginRespondAction(SelectionResponse actionResponse, AsyncCallback callback, object state) =>
        handler.BeginSelectionResponse(actionResponse, configureCallback, node, name, actionId, callback, state);

    public Status EndRespondAction(IAsyncResult ar) => handler.EndSelectionConfiguration(ar);
}

/// <summary>
/// Hands the client's acknowledge or abort on to the configuration.
/// </summary>
public class SimpleActionResponseCallback : ISimpleActionResponseCallback
{
    private readonly ISimpleActionResponseConfigureCallback configureCallback;

    public SimpleActionResponseCallback(ISimpleActionResponseConfigureCallback configureCallback, ILogger logger)
    {
        this.configureCallback = configureCallback;
    }

    public IAsyncResult BeginRespondAction(SimpleActionResponse actionResponse, AsyncCallback callback, object state) =>
        configureCallback.BeginRespondAction(new SimpleActionConfigureResponse(actionResponse.Abort), callback, state);

    public Status EndRespondAction(IAsyncResult ar) => configureCallback.EndRespondAction(ar);
}

/// <summary>
/// Hands the client's parameter input response for an action on a node to the action's response handler.
/// </summary>
public class ParameterInputActionResponseCallback : IParameterInputActionResponseCallback
{
    private readonly IParameterInputActionResponseConfigureCallback configureCallback;
    private readonly IActionResponseHandler handler;
    private readonly INode node;
    private readonly string name;
    private readonly ActionId actionId;

    public ParameterInputActionResponseCallback(IParameterInputActionResponseConfigureCallback configureCallback, IActionResponseHandler handler, INode node, string name, ActionId actionId, ILogger logger)
    {
        this.configureCallback = configureCallback;
        this.handler = handler;
        this.node = node;
        this.name = name;
        this.actionId = actionId;
    }

    public IAsyncResult BeginRespondAction(ParameterInputActionResponse actionResponse, AsyncCallback callback, object state) =>
        handler.BeginParameterInputResponse(actionResponse, configureCallback, node, name, actionId, callback, state);

    public Status EndRespondAction(IAsyncResult ar) => handler.EndParameterInputConfiguration(ar);
}

/// <summary>
/// Hands the value (or abort) the client entered on to the configuration.
/// </summary>
public class InputLocalResponseCallback : IInputLocalResponseCallback
{
    private readonly IInputResponseConfigureCallback configureCallback;

    public InputLocalResponseCallback(IInputResponseConfigureCallback configureCallback, ILogger logger)
    {
        this.configureCallback = configureCallback;
    }

    public IAsyncResult BeginRespondAction(InputLocalResponse actionResponse, AsyncCallback callback, object state) =>
        configureCallback.BeginRespondAction(new InputConfigureResponse(actionResponse.Abort, actionResponse.Value), callback, state);

    public Status EndRespondAction(IAsyncResult ar) => configureCallback.EndRespondAction(ar);
}

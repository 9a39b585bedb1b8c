using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Creates each response callback with the logger given at construction, so every callback logs
/// through the same instance. Serves IResponseCallbackFactory for the action managers.
/// </summary>
public class ResponseCallbackFactory : IResponseCallbackFactory {
    private readonly ILogger log;
    public ResponseCallbackFactory(ILogger logger) {
        // The logger is stored as given, with no null check; callbacks receive whatever was
        // passed.
        log = logger;
    }
    public ISelectionResponseCallback CreateSelectionCallback(ISelectionResponseConfigureCallback configureCallback) {
        return new SelectionResponseCallback(configureCallback, log);
    }
    /// <summary>
    /// Node-bound variant: handler, node, name and actionId pass through unchanged with the
    /// configure callback.
    /// </summary>
    public ISelectionResponseCallback CreateSelectionCallbackForAction(ISelectionResponseConfigureCallback configureCallback, IActionResponseHandler handler, INode node, string name, ActionId actionId) {
        return new SelectionNodeResponseCallback(configureCallback, handler, node, name, actionId, log);
    }
    public ISimpleActionResponseCallback CreateSimpleCallback(ISimpleActionResponseConfigureCallback configureCallback) {
        return new SimpleActionResponseCallback(configureCallback, log);
    }
    /// <summary>
    /// Same node-bound inputs as the selection variant, for parameter input.
    /// </summary>
    public IParameterInputActionResponseCallback CreateParameterInputCallback(IParameterInputActionResponseConfigureCallback configureCallback, IActionResponseHandler handler, INode node, string name, ActionId actionId) {
        return new ParameterInputActionResponseCallback(configureCallback, handler, node, name, actionId, log);
    }
    public IInputLocalResponseCallback CreateInputLocalCallback(IInputResponseConfigureCallback configureCallback) {
        return new InputLocalResponseCallback(configureCallback, log);
    }
}

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Represents action response context to construct the parameter input action response.
/// </summary>
public class ParameterInputActionContext : ActionContextBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterInputActionContext"/> class.
    /// </summary>
    /// <param name="asyncResult">The async invocation context.</param>
    /// <param name="actionId">The action id.</param>
    /// <param name="actionResponse">The action response.</param>
    /// <param name="configureCallback">The configure callback.</param>
    /// <param name="optionNode">The action node.</param>
    /// <param name="instanceId">The instance id.</param>
    public ParameterInputActionContext(AsyncResult<Status> asyncResult, ActionId actionId, ParameterInputActionResponse actionResponse, IParameterInputActionResponseConfigureCallback configureCallback, INode optionNode, string instanceId) : base(asyncResult, actionId, optionNode, instanceId)
    {
        // These properties hide the base Node and ActionName with other types; code holding this
        // object as ActionContextBase still sees the option node and instance id given to the base
        // constructor.
        this.Node = actionResponse;
        // ActionName here is the configure callback, not a name; the instance id stays reachable
        // only through the base class.
        this.ActionName = configureCallback;
    }

    /// <summary>
    /// Gets the action response constructed by the configuration.
    /// </summary>
    /// <value>
    /// The action response constructed by the configuration.
    /// </value>
    public new ParameterInputActionResponse Node { get; private set; }

    /// <summary>
    /// Gets the configure callback.
    /// </summary>
    /// <value>
    /// The configure callback.
    /// </value>
    public new IParameterInputActionResponseConfigureCallback ActionName { get; private set; }
}

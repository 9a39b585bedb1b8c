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
        // The option node and instance id given to the base constructor are kept in the base
        // class; the response and its configure callback are kept here.
        this.Response = actionResponse;
        this.ConfigureCallback = configureCallback;
    }

    /// <summary>
    /// Gets the action response constructed by the configuration.
    /// </summary>
    /// <value>
    /// The action response constructed by the configuration.
    /// </value>
    public ParameterInputActionResponse Response { get; private set; }

    /// <summary>
    /// Gets the configure callback.
    /// </summary>
    /// <value>
    /// The configure callback.
    /// </value>
    public IParameterInputActionResponseConfigureCallback ConfigureCallback { get; private set; }
}

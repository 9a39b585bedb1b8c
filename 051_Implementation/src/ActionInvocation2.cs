/*
 * Bundles everything known about one action invocation: where it is aimed (system and node ids),
 * what is run (action id, method node, action type, name, argument), how it is tracked (request
 * number, handle, state) and the two callbacks to notify. Every value is set by the constructor
 * and can be replaced later through its public setter, so the object is a mutable record rather
 * than a fixed snapshot.
 */
#region Using directives.

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

#endregion

public class ActionInvocation2
{
    #region Fields.

    private SystemId targetSystem;

    private ActionId action;

    private uint requestNumber;

    /// <summary>
    /// Mutable after construction via SetState, so readers see whatever state was last written, not
    /// necessarily the one passed to the constructor.
    /// </summary>
    private ActionStateEnum state;

    /// <summary>
    /// Untyped; the getter returns it as object, so callers must cast it to whatever type the
    /// action expects.
    /// </summary>
    private object argument;

    private string name;

    private NodeId targetNodeId;

    /// <summary>
    /// Response and request callbacks are stored as separate interface types; neither is checked
    /// for null here, so code that invokes them has to deal with a null reference.
    /// </summary>
    private IParameterInputActionResponseCallback responseCallback;

    private IActionRequestCallback requestCallback;

    private NodeId methodNodeId;

    private ActionTypeEnum actionType;

    /// <summary>
    /// Plain uint with no link to requestNumber enforced here; the two are stored and returned
    /// independently.
    /// </summary>
    private uint handle;

    #endregion

    #region Constructors.

    /// <summary>
    ///     saves each of the arguments in this object.
    /// </summary>
    public ActionInvocation2(
        SystemId targetSystem,
        ActionId action,
        uint requestNumber,
        ActionStateEnum state,
        object argument,
        string name,
        NodeId targetNodeId,
        IParameterInputActionResponseCallback responseCallback,
        IActionRequestCallback requestCallback,
        NodeId methodNodeId,
        ActionTypeEnum actionType,
        uint handle)
    {
        // Assigns through the public setters rather than the fields, so any logic later put in a
        // setter also applies during construction; the call order has no effect because each
        // setter writes only its own field.
        this.SetTargetSystem(targetSystem);
        this.SetAction(action);
        this.SetRequestNumber(requestNumber);
        this.SetState(state);
        this.SetArgument(argument);
        this.SetName(name);
        this.SetTargetNodeId(targetNodeId);
        this.SetResponseCallback(responseCallback);
        this.SetRequestCallback(requestCallback);
        this.SetMethodNodeId(methodNodeId);
        this.SetActionType(actionType);
        this.SetHandle(handle);
    }

    #endregion

    #region Methods.

    public SystemId GetTargetSystem()
    {
        return this.targetSystem;
    }

    public void SetTargetSystem(SystemId value)
    {
        this.targetSystem = value;
    }

    public ActionId GetAction()
    {
        return this.action;
    }

    public void SetAction(ActionId value)
    {
        this.action = value;
    }

    public uint GetRequestNumber()
    {
        return this.requestNumber;
    }

    public void SetRequestNumber(uint value)
    {
        this.requestNumber = value;
    }

    public ActionStateEnum GetState()
    {
        return this.state;
    }

    public void SetState(ActionStateEnum value)
    {
        this.state = value;
    }

    public object GetArgument()
    {
        return this.argument;
    }

    public void SetArgument(object value)
    {
        this.argument = value;
    }

    public string GetName()
    {
        return this.name;
    }

    public void SetName(string value)
    {
        this.name = value;
    }

    public NodeId GetTargetNodeId()
    {
        return this.targetNodeId;
    }

    public void SetTargetNodeId(NodeId value)
    {
        this.targetNodeId = value;
    }

    public IParameterInputActionResponseCallback GetResponseCallback()
    {
        return this.responseCallback;
    }

    public void SetResponseCallback(IParameterInputActionResponseCallback value)
    {
        this.responseCallback = value;
    }

    public IActionRequestCallback GetRequestCallback()
    {
        return this.requestCallback;
    }

    public void SetRequestCallback(IActionRequestCallback value)
    {
        this.requestCallback = value;
    }

    public NodeId GetMethodNodeId()
    {
        return this.methodNodeId;
    }

    public void SetMethodNodeId(NodeId value)
    {
        this.methodNodeId = value;
    }

    public ActionTypeEnum GetActionType()
    {
        return this.actionType;
    }

    public void SetActionType(ActionTypeEnum value)
    {
        this.actionType = value;
    }

    public uint GetHandle()
    {
        return this.handle;
    }

    public void SetHandle(uint value)
    {
        this.handle = value;
    }

    #endregion
}

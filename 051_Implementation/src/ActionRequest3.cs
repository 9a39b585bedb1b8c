using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Plain holder for one pending operator action request; every field is set through its setter in
/// the constructor and can be replaced later, with no checks or copying.
/// </summary>
public class ActionRequest3
{
    private SystemId _SystemId;
    private ActionId _Id;
    private uint _ActionStatus;
    private ActionStateEnum _PrevState;
    private object _Aborted;
    private string _AbortedViaAction;
    private object _InputAborted;
    private InputRequestValueType _ResponseValueType;
    private uint _DefaultInputResponseTimeout;
    private IInputLocalResponseCallback _InputLocalResponseCallback;
    private IActionRequestCallback _ActionRequestCallback;
    private NodeId _NodeId;
    private ActionTypeEnum _ActionType;
    private uint _RetryCount;

    /// <summary>
    /// Arguments map to setters by position, not by name: argActionActivationStatus becomes the
    /// request number, argAborted the payload, argAbortedViaAction the label, argInputAborted the
    /// default value, argDefaultInputResponseTimeout the priority and argRetryCount the options.
    /// </summary>
    public ActionRequest3 (SystemId argSystemId, ActionId argActionId, uint argActionActivationStatus, ActionStateEnum argActionState, object argAborted, string argAbortedViaAction, object argInputAborted, InputRequestValueType argResponseValueType, uint argDefaultInputResponseTimeout, IInputLocalResponseCallback argInputLocalResponseCallback, IActionRequestCallback argActionRequestCallback, NodeId argNodeId, ActionTypeEnum argActionType, uint argRetryCount)
    {
        // Setters are used rather than field writes so construction and later updates store values
        // the same way; null arguments are kept as given.
        SetOwnerSystem(argSystemId);
        SetActionId(argActionId);
        SetRequestNumber(argActionActivationStatus);
        SetActionState(argActionState);
        // Payload and default value are untyped objects; the value type set below tells callers
        // how to read them.
        SetPayload(argAborted);
        SetLabel(argAbortedViaAction);
        SetDefaultValue(argInputAborted);
        SetValueType(argResponseValueType);
        // Priority is stored in _DefaultInputResponseTimeout, so a changed priority also replaces
        // that stored value.
        SetPriority(argDefaultInputResponseTimeout);
        SetLocalResponseCallback(argInputLocalResponseCallback);
        SetRequestCallback(argActionRequestCallback);
        SetNode(argNodeId);
        SetActionType(argActionType);
        // Options are stored in _RetryCount and returned unchanged by GetOptions.
        SetOptions(argRetryCount);
    }

    public SystemId GetOwnerSystem ()
    {
        return _SystemId;
    }

    public void SetOwnerSystem (SystemId value)
    {
        _SystemId = value;
    }

    public ActionId GetActionId ()
    {
        return _Id;
    }

    public void SetActionId (ActionId value)
    {
        _Id = value;
    }

    public uint GetRequestNumber ()
    {
        return _ActionStatus;
    }

    public void SetRequestNumber (uint value)
    {
        _ActionStatus = value;
    }

    public ActionStateEnum GetActionState ()
    {
        return _PrevState;
    }

    public void SetActionState (ActionStateEnum value)
    {
        _PrevState = value;
    }

    public object GetPayload ()
    {
        return _Aborted;
    }

    public void SetPayload (object value)
    {
        _Aborted = value;
    }

    public string GetLabel ()
    {
        return _AbortedViaAction;
    }

    public void SetLabel (string value)
    {
        _AbortedViaAction = value;
    }

    public object GetDefaultValue ()
    {
        return _InputAborted;
    }

    public void SetDefaultValue (object value)
    {
        _InputAborted = value;
    }

    public InputRequestValueType GetValueType ()
    {
        return _ResponseValueType;
    }

    public void SetValueType (InputRequestValueType value)
    {
        _ResponseValueType = value;
    }

    public uint GetPriority ()
    {
        return _DefaultInputResponseTimeout;
    }

    public void SetPriority (uint value)
    {
        _DefaultInputResponseTimeout = value;
    }

    public IInputLocalResponseCallback GetLocalResponseCallback ()
    {
        return _InputLocalResponseCallback;
    }

    public void SetLocalResponseCallback (IInputLocalResponseCallback value)
    {
        _InputLocalResponseCallback = value;
    }

    public IActionRequestCallback GetRequestCallback ()
    {
        return _ActionRequestCallback;
    }

    public void SetRequestCallback (IActionRequestCallback value)
    {
        _ActionRequestCallback = value;
    }

    public NodeId GetNode ()
    {
        return _NodeId;
    }

    public void SetNode (NodeId value)
    {
        _NodeId = value;
    }

    public ActionTypeEnum GetActionType ()
    {
        return _ActionType;
    }

    public void SetActionType (ActionTypeEnum value)
    {
        _ActionType = value;
    }

    public uint GetOptions ()
    {
        return _RetryCount;
    }

    public void SetOptions (uint value)
    {
        _RetryCount = value;
    }
}

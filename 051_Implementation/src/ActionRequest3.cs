/*
 * Holds the data describing one action request as plain mutable state: its identity, state and
 * payload, the response expected for it, and the two callbacks to notify. The constructor passes
 * every argument through the public setter for that value. Each getter returns its field
 * unchanged, and no setter validates, so nulls and any uint value are stored as given.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Several accessor names differ from the fields they touch, so trace use by accessor name rather
/// than by field name.
/// </summary>
public class ActionRequest3
{
    /// <summary>
    /// Read and written through GetOwnerSystem and SetOwnerSystem.
    /// </summary>
    private SystemId _SystemId;
    private ActionId _Id;
    private uint _RequestNumber;
    private ActionStateEnum _ActionState;
    private object _Payload;
    private string _Label;
    private object _DefaultValue;
    /// <summary>
    /// Exposed as GetValueType and SetValueType, without the Response prefix.
    /// </summary>
    private InputRequestValueType _ResponseValueType;
    /// <summary>
    /// Stored as given; nothing here checks it against the value type or the default value.
    /// </summary>
    private uint _ValueSize;
    private IInputLocalResponseCallback _InputLocalResponseCallback;
    private IActionRequestCallback _ActionRequestCallback;
    /// <summary>
    /// Exposed as GetNode and SetNode.
    /// </summary>
    private NodeId _NodeId;
    private ActionTypeEnum _ActionType;
    /// <summary>
    /// Any uint is kept whole; no bit is masked or tested in this class.
    /// </summary>
    private uint _ActionContextBit;

    /// <summary>
    /// Assigns all fourteen values through their setters in parameter order; the setters do not
    /// depend on each other, so the order has no effect on the result.
    /// </summary>
    public ActionRequest3 (SystemId argSystemId, ActionId argActionId, uint argRequestNumber, ActionStateEnum argActionState, object argPayload, string argLabel, object argDefaultValue, InputRequestValueType argResponseValueType, uint argValueSize, IInputLocalResponseCallback argInputLocalResponseCallback, IActionRequestCallback argActionRequestCallback, NodeId argNodeId, ActionTypeEnum argActionType, uint argActionContextBit)
    {
        SetOwnerSystem(argSystemId);
        SetActionId(argActionId);
        SetRequestNumber(argRequestNumber);
        SetActionState(argActionState);
        SetPayload(argPayload);
        SetLabel(argLabel);
        SetDefaultValue(argDefaultValue);
        SetValueType(argResponseValueType);
        SetValueSize(argValueSize);
        SetLocalResponseCallback(argInputLocalResponseCallback);
        SetRequestCallback(argActionRequestCallback);
        SetNode(argNodeId);
        SetActionType(argActionType);
        SetActionContextBit(argActionContextBit);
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
        return _RequestNumber;
    }

    public void SetRequestNumber (uint value)
    {
        _RequestNumber = value;
    }

    public ActionStateEnum GetActionState ()
    {
        return _ActionState;
    }

    public void SetActionState (ActionStateEnum value)
    {
        _ActionState = value;
    }

    public object GetPayload ()
    {
        return _Payload;
    }

    public void SetPayload (object value)
    {
        _Payload = value;
    }

    public string GetLabel ()
    {
        return _Label;
    }

    public void SetLabel (string value)
    {
        _Label = value;
    }

    public object GetDefaultValue ()
    {
        return _DefaultValue;
    }

    public void SetDefaultValue (object value)
    {
        _DefaultValue = value;
    }

    public InputRequestValueType GetValueType ()
    {
        return _ResponseValueType;
    }

    public void SetValueType (InputRequestValueType value)
    {
        _ResponseValueType = value;
    }

    public uint GetValueSize ()
    {
        return _ValueSize;
    }

    public void SetValueSize (uint value)
    {
        _ValueSize = value;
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

    public uint GetActionContextBit ()
    {
        return _ActionContextBit;
    }

    /// <summary>
    /// Replaces the whole stored value rather than setting or clearing a single bit.
    /// </summary>
    public void SetActionContextBit (uint value)
    {
        _ActionContextBit = value;
    }
}

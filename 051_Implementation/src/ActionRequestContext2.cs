using System.Collections.Generic;

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Holds one pending action request and every accessor is a plain get or set. Nothing is validated,
/// so any field may be null or zero exactly as the caller passed it.
/// </summary>
public class ActionRequestContext2
{
    private SystemId systemId;

    private ActionId actionUniqueId;

    private uint sequence;

    private ActionStateEnum actionState;

    private object payload;

    private string description;

    private IEnumerable<SelectionItem> selectionItemList;

    private ISelectionResponseCallback selectionResponseCallback;

    private IActionRequestCallback actionRequestCallback;

    private NodeId nodeId;

    private ActionTypeEnum actionType;

    private uint actionContextBit;

    /// <summary>
    /// Constructor for Action Request
    /// </summary>
    /// <param name="systemId">system ID</param>
    /// <param name="actionUniqueId">action ID</param>
    /// <param name="sequence">call sequence number</param>
    /// <param name="actionState">action state</param>
    /// <param name="payload">payload</param>
    /// <param name="description">description (the prompt)</param>
    /// <param name="selectionItemList">list of selection items</param>
    /// <param name="selectionResponseCallback">selection response call back</param>
    /// <param name="actionRequestCallback">action request call back</param>
    /// <param name="nodeId">node id</param>
    /// <param name="actionType">action type</param>
    /// <param name="actionContextBit">action context bit</param>
    public ActionRequestContext2(SystemId systemId, ActionId actionUniqueId, uint sequence, ActionStateEnum actionState, object payload, string description, IEnumerable<SelectionItem> selectionItemList, ISelectionResponseCallback selectionResponseCallback, IActionRequestCallback actionRequestCallback, NodeId nodeId, ActionTypeEnum actionType, uint actionContextBit)
    {
        // Every field goes through its public setter, so the constructor and later updates store
        // values the same way.
        this.SetTargetSystem(systemId);
        this.SetActionIdentifier(actionUniqueId);
        this.SetSequence(sequence);
        this.SetState(actionState);
        this.SetPayload(payload);
        this.SetDescription(description);
        // The sequence is stored as given and not copied, so changes the caller makes to it later
        // show up through GetSelectionItems.
        this.SetSelectionItems(selectionItemList);
        // The selection callback is what an operator's answer goes through, and a
        // SelectionResponseForwarder is one type that implements it.
        this.SetResponseCallback(selectionResponseCallback);
        this.SetRequestCallback(actionRequestCallback);
        this.SetNode(nodeId);
        this.SetActionType(actionType);
        this.SetActionContextBit(actionContextBit);
    }

    /// <summary>
    /// Gets the action ID
    /// </summary>
    public ActionId GetActionIdentifier()
    {
        return this.actionUniqueId;
    }

    /// <summary>
    /// Sets the action ID
    /// </summary>
    public void SetActionIdentifier(ActionId value)
    {
        this.actionUniqueId = value;
    }

    /// <summary>
    /// Gets the action output
    /// </summary>
    public object GetPayload()
    {
        return this.payload;
    }

    /// <summary>
    /// Sets the action output
    /// </summary>
    public void SetPayload(object value)
    {
        this.payload = value;
    }

    /// <summary>
    /// Gets the action reference number
    /// </summary>
    public uint GetSequence()
    {
        return this.sequence;
    }

    /// <summary>
    /// Sets the action reference number
    /// </summary>
    public void SetSequence(uint value)
    {
        this.sequence = value;
    }

    /// <summary>
    /// Gets the action state
    /// </summary>
    public ActionStateEnum GetState()
    {
        return this.actionState;
    }

    /// <summary>
    /// Sets the action state
    /// </summary>
    public void SetState(ActionStateEnum value)
    {
        this.actionState = value;
    }

    /// <summary>
    /// Gets the system ID
    /// </summary>
    public SystemId GetTargetSystem()
    {
        return this.systemId;
    }

    /// <summary>
    /// Sets the system ID
    /// </summary>
    public void SetTargetSystem(SystemId value)
    {
        this.systemId = value;
    }

    /// <summary>
    /// Gets the description
    /// </summary>
    public string GetDescription()
    {
        return this.description;
    }

    /// <summary>
    /// Sets the description
    /// </summary>
    public void SetDescription(string value)
    {
        this.description = value;
    }

    /// <summary>
    /// Gets the selection item list
    /// </summary>
    public IEnumerable<SelectionItem> GetSelectionItems()
    {
        return this.selectionItemList;
    }

    /// <summary>
    /// Sets the selection item list
    /// </summary>
    public void SetSelectionItems(IEnumerable<SelectionItem> value)
    {
        this.selectionItemList = value;
    }

    /// <summary>
    /// Gets the selection response call back
    /// </summary>
    public ISelectionResponseCallback GetResponseCallback()
    {
        return this.selectionResponseCallback;
    }

    /// <summary>
    /// Sets the selection response call back
    /// </summary>
    public void SetResponseCallback(ISelectionResponseCallback value)
    {
        this.selectionResponseCallback = value;
    }

    /// <summary>
    /// Gets the action request callback
    /// </summary>
    public IActionRequestCallback GetRequestCallback()
    {
        return this.actionRequestCallback;
    }

    /// <summary>
    /// Sets the action request callback
    /// </summary>
    public void SetRequestCallback(IActionRequestCallback value)
    {
        this.actionRequestCallback = value;
    }

    /// <summary>
    /// Gets the NodeId
    /// </summary>
    public NodeId GetNode()
    {
        return this.nodeId;
    }

    /// <summary>
    /// Sets the NodeId
    /// </summary>
    public void SetNode(NodeId value)
    {
        this.nodeId = value;
    }

    /// <summary>
    /// Gets the Action Type.
    /// </summary>
    public ActionTypeEnum GetActionType()
    {
        return this.actionType;
    }

    /// <summary>
    /// Sets the Action Type.
    /// </summary>
    public void SetActionType(ActionTypeEnum value)
    {
        this.actionType = value;
    }

    /// <summary>
    /// Gets the action context bit
    /// </summary>
    public uint GetActionContextBit()
    {
        return this.actionContextBit;
    }

    /// <summary>
    /// Sets the action context bit
    /// </summary>
    public void SetActionContextBit(uint value)
    {
        this.actionContextBit = value;
    }
}

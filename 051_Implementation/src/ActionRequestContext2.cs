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

    private uint actionRefNum;

    private ActionStateEnum actionState;

    private object actionOutput;

    private string errorMessage;

    private IEnumerable<SelectionItem> selectionItemList;

    private ISelectionResponseCallback selectionResponseCallback;

    private IActionRequestCallback actionRequestCallback;

    private NodeId nodeId;

    private ActionTypeEnum actionType;

    private uint actionReqTimeout;

    /// <summary>
    /// Constructor for Action Request
    /// </summary>
    /// <param name="systemId">system ID</param>
    /// <param name="actionUniqueId">action ID</param>
    /// <param name="actionRefNum">action reference number</param>
    /// <param name="actionState">action state</param>
    /// <param name="actionOutput">action output</param>
    /// <param name="errorMessage">error message</param>
    /// <param name="selectionItemList">list of selection items</param>
    /// <param name="selectionResponseCallback">selection response call back</param>
    /// <param name="actionRequestCallback">action request call back</param>
    /// <param name="nodeId">node id</param>
    /// <param name="actionType">action type</param>
    /// <param name="actionReqTimeout">action request timeout value</param>
    public ActionRequestContext2(SystemId systemId, ActionId actionUniqueId, uint actionRefNum, ActionStateEnum actionState, object actionOutput, string errorMessage, IEnumerable<SelectionItem> selectionItemList, ISelectionResponseCallback selectionResponseCallback, IActionRequestCallback actionRequestCallback, NodeId nodeId, ActionTypeEnum actionType, uint actionReqTimeout)
    {
        // Every field goes through its public setter, so the constructor and later updates store
        // values the same way.
        this.SetTargetSystem(systemId);
        this.SetActionIdentifier(actionUniqueId);
        this.SetSequence(actionRefNum);
        this.SetState(actionState);
        this.SetPayload(actionOutput);
        // The error message goes into the same field that GetDescription returns, so no separate
        // error property exists.
        this.SetDescription(errorMessage);
        // The sequence is stored as given and not copied, so changes the caller makes to it later
        // show up through GetSelectionItems.
        this.SetSelectionItems(selectionItemList);
        // The selection callback is what an operator's answer goes through, and a
        // SelectionResponseForwarder is one type that implements it.
        this.SetResponseCallback(selectionResponseCallback);
        this.SetRequestCallback(actionRequestCallback);
        this.SetNode(nodeId);
        this.SetActionType(actionType);
        // The timeout value is stored in the field that GetPriority and SetPriority read and
        // write, so those accessors carry the request timeout.
        this.SetPriority(actionReqTimeout);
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
        return this.actionOutput;
    }

    /// <summary>
    /// Sets the action output
    /// </summary>
    public void SetPayload(object value)
    {
        this.actionOutput = value;
    }

    /// <summary>
    /// Gets the action reference number
    /// </summary>
    public uint GetSequence()
    {
        return this.actionRefNum;
    }

    /// <summary>
    /// Sets the action reference number
    /// </summary>
    public void SetSequence(uint value)
    {
        this.actionRefNum = value;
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
    /// Gets the error message
    /// </summary>
    public string GetDescription()
    {
        return this.errorMessage;
    }

    /// <summary>
    /// Sets the error message
    /// </summary>
    public void SetDescription(string value)
    {
        this.errorMessage = value;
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
    /// Gets the Action RequestTimeout Value
    /// </summary>
    public uint GetPriority()
    {
        // Despite the accessor name, this returns the action request timeout passed to the
        // constructor.
        return this.actionReqTimeout;
    }

    /// <summary>
    /// Sets the Action RequestTimeout Value
    /// </summary>
    public void SetPriority(uint value)
    {
        // This overwrites the action request timeout, because no separate priority field exists.
        this.actionReqTimeout = value;
    }
}

/*
 * Holds the data of one action request: the constructor copies its twelve arguments unchanged into
 * public properties, with no validation or defaults.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class ActionRequest
{
    public SystemId SystemId { get; set; }
    public ActionId Action { get; set; }
    public uint Sequence { get; set; }
    public ActionStateEnum State { get; set; }
    public object Parameter { get; set; }
    public string Name { get; set; }
    public uint Timeout { get; set; }
    public ISimpleActionResponseCallback ResponseCallback { get; set; }
    public IActionRequestCallback RequestCallback { get; set; }
    public NodeId FdiObjectId { get; set; }
    public ActionTypeEnum ActionType { get; set; }
    public uint Priority { get; set; }

    /// <summary>
    /// Every argument is stored as given, so null callbacks, parameter, name or node id are kept as
    /// null; all setters stay public, so any value can still be replaced after construction.
    /// </summary>
    public ActionRequest(SystemId systemId, ActionId action, uint sequence, ActionStateEnum state, object parameter, string name, uint timeout, ISimpleActionResponseCallback responseCallback, IActionRequestCallback requestCallback, NodeId fdiObjectId, ActionTypeEnum actionType, uint priority)
    {
        // Assignments are independent of each other, so their order has no effect.
        this.SystemId = systemId;
        this.Action = action;
        this.Sequence = sequence;
        this.State = state;
        this.Parameter = parameter;
        this.Name = name;
        this.Timeout = timeout;
        this.ResponseCallback = responseCallback;
        this.RequestCallback = requestCallback;
        this.FdiObjectId = fdiObjectId;
        this.ActionType = actionType;
        this.Priority = priority;
    }
}

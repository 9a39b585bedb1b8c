/*
 * Holds one action request as a plain mutable record. The constructor copies each argument into
 * the property with the matching name and does no validation, so any value is stored as given,
 * including null for reference-typed arguments.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class ActionInvocation
{
    /// <summary>
    /// Both a response callback and a request callback are stored side by side, and neither is
    /// required to be non-null.
    /// </summary>
    public ActionInvocation(SystemId systemId, ActionId actionId, 
        uint requestIndex, ActionStateEnum state, object payload, string label, 
        ISimpleActionResponseCallback responseCallback, IActionRequestCallback requestCallback, 
        NodeId node, ActionTypeEnum actionType, uint sequenceNumber)
    {
        SystemId = systemId;
        ActionId = actionId;
        RequestIndex = requestIndex;
        State = state;
        Payload = payload;
        Label = label;
        ResponseCallback = responseCallback;
        RequestCallback = requestCallback;
        Node = node;
        ActionType = actionType;
        SequenceNumber = sequenceNumber;
    }

    /// <summary>
    /// Every property has a public setter, so fields such as State or SequenceNumber can change
    /// after construction, and all holders of the same instance see each change.
    /// </summary>
    public SystemId SystemId { get; set; }
    public ActionId ActionId { get; set; }
    public uint RequestIndex { get; set; }
    public ActionStateEnum State { get; set; }
    /// <summary>
    /// Payload is typed as object, so readers must cast it to the type they expect.
    /// </summary>
    public object Payload { get; set; }
    public string Label { get; set; }
    public ISimpleActionResponseCallback ResponseCallback { get; set; }
    public IActionRequestCallback RequestCallback { get; set; }
    public NodeId Node { get; set; }
    public ActionTypeEnum ActionType { get; set; }
    public uint SequenceNumber { get; set; }
}

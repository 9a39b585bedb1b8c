using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// The state update of an action that is sent to the requesting client on the thread pool.
/// </summary>
public class StateUpdateWorkItem
{
    public StateUpdateWorkItem(SystemId systemId, ActionStateEnum actionState, object payload, ActionId actionId, IActionRequestCallback requestCallback, NodeId actionContext, ActionTypeEnum callerType, uint methodContextBit, uint callSequenceNumber)
    {
        SystemId = systemId;
        ActionState = actionState;
        Payload = payload;
        ActionId = actionId;
        RequestCallback = requestCallback;
        ActionContext = actionContext;
        CallerType = callerType;
        MethodContextBit = methodContextBit;
        CallSequenceNumber = callSequenceNumber;
    }

    public SystemId SystemId { get; private set; }
    public ActionStateEnum ActionState { get; private set; }
    public object Payload { get; private set; }
    public ActionId ActionId { get; private set; }
    public IActionRequestCallback RequestCallback { get; private set; }
    public NodeId ActionContext { get; private set; }
    public ActionTypeEnum CallerType { get; private set; }
    public uint MethodContextBit { get; private set; }
    public uint CallSequenceNumber { get; private set; }
}

/// <summary>
/// The node key and language a publish read was started for.
/// </summary>
public class ReadCallbackContext
{
    public ReadCallbackContext(NodeKey target, string language)
    {
        Target = target;
        Language = language;
    }

    public NodeKey Target { get; private set; }

    public string Language { get; private set; }
}

/// <summary>
/// The read state of one language of a publish: a read running and a read asked for meanwhile.
/// </summary>
public class DataIdState
{
    public bool IsReading { get; set; }

    public bool IsReadPending { get; set; }
}

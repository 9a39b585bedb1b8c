using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Container for an action request.
/// </summary>
public class ActionRequest2
{
    private SystemId systemId;
    private ActionId actionId;
    /// <summary>
    /// Unsigned, so a sequence can never be negative. The constructor and setter accept zero.
    /// </summary>
    private uint sequence;
    private ActionStateEnum state;
    /// <summary>
    /// Typed as object, so any value, boxed or null, can be stored. Readers must cast it back
    /// themselves.
    /// </summary>
    private object payload;
    private string label;
    /// <summary>
    /// Set independently of state, so the two can disagree unless callers keep them in step.
    /// </summary>
    private bool isActive;
    /// <summary>
    /// May be null. Nothing in this class invokes it.
    /// </summary>
    private IActionRequestCallback callback;
    private NodeId node;
    private ActionTypeEnum actionType;
    /// <summary>
    /// Unsigned, with no unit or range check here. Zero is stored as given.
    /// </summary>
    private uint timeout;

    /// <summary>
    /// Initializes a new instance of the <see cref="ActionRequest2"/> class.
    /// </summary>
    public ActionRequest2(SystemId systemId, ActionId actionId, uint sequence, ActionStateEnum state, object payload, string label, bool isActive, IActionRequestCallback callback, NodeId node, ActionTypeEnum actionType, uint timeout)
    {
        // Each value is assigned through its property without validation, so null payload, label,
        // callback or identifiers are stored as given.
        this.SystemId = systemId;
        this.ActionId = actionId;
        this.Sequence = sequence;
        this.State = state;
        this.Payload = payload;
        this.Label = label;
        this.IsActive = isActive;
        this.Callback = callback;
        this.Node = node;
        this.ActionType = actionType;
        this.Timeout = timeout;
    }

    /// <summary>
    /// Gets or sets the system identifier.
    /// </summary>
    /// <value>
    /// The system identifier.
    /// </value>
    public SystemId SystemId { get => this.systemId; set => this.systemId = value; }

    /// <summary>
    /// Gets or sets the action identifier.
    /// </summary>
    /// <value>
    /// The action identifier.
    /// </value>
    public ActionId ActionId { get => this.actionId; set => this.actionId = value; }

    /// <summary>
    /// Gets or sets the sequence number.
    /// </summary>
    /// <value>
    /// The sequence number.
    /// </value>
    public uint Sequence { get => this.sequence; set => this.sequence = value; }

    /// <summary>
    /// Gets or sets the state of the action.
    /// </summary>
    /// <value>
    /// The state of the action.
    /// </value>
    public ActionStateEnum State { get => this.state; set => this.state = value; }

    /// <summary>
    /// Gets or sets the payload.
    /// </summary>
    /// <value>
    /// The payload.
    /// </value>
    public object Payload { get => this.payload; set => this.payload = value; }

    /// <summary>
    /// Gets or sets the label.
    /// </summary>
    /// <value>
    /// The label.
    /// </value>
    public string Label { get => this.label; set => this.label = value; }

    /// <summary>
    /// Gets or sets a value indicating whether this request is active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this request is active; otherwise, <c>false</c>.
    /// </value>
    public bool IsActive { get => this.isActive; set => this.isActive = value; }

    /// <summary>
    /// Gets or sets the callback.
    /// </summary>
    /// <value>
    /// The callback.
    /// </value>
    public IActionRequestCallback Callback { get => this.callback; set => this.callback = value; }

    /// <summary>
    /// Gets or sets the node.
    /// </summary>
    /// <value>
    /// The node.
    /// </value>
    public NodeId Node { get => this.node; set => this.node = value; }

    /// <summary>
    /// Gets or sets the action type.
    /// </summary>
    /// <value>
    /// The action type.
    /// </value>
    public ActionTypeEnum ActionType { get => this.actionType; set => this.actionType = value; }

    /// <summary>
    /// Gets or sets the timeout.
    /// </summary>
    /// <value>
    /// The timeout.
    /// </value>
    public uint Timeout { get => this.timeout; set => this.timeout = value; }
}

/*
 * A mutable data holder for one action request. It bundles the target system and action
 * identifiers, a sequence number and an ordinal, the action's state and type, an untyped payload,
 * target and source nodes, selection items, and two callbacks. The constructor sends every
 * argument through the matching property setter, so construction and later assignment take the
 * same path. Nothing is checked or defaulted, so whatever the caller passes is stored as is.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System.Collections.Generic;

public class ActionRequest5
{
    /// <summary>
    /// Each private field backs exactly one public property of the same name without the prefix,
    /// with no logic in between.
    /// </summary>
    private SystemId mSystemId;
    private ActionId mActionId;
    private uint mSequence;
    private ActionStateEnum mState;
    /// <summary>
    /// Typed as object, so a reader must know the runtime type and cast it.
    /// </summary>
    private object mPayload;
    private NodeId mNode;
    /// <summary>
    /// The reference passed in is kept, not copied, so a lazy sequence is re-evaluated each time a
    /// reader enumerates it.
    /// </summary>
    private IEnumerable<SelectionItem> mSelections;
    private ISelectionResponseCallback mSelectionCallback;
    private IActionRequestCallback mActionRequestCallback;
    private NodeId mSourceNode;
    private ActionTypeEnum mActionType;
    private uint mOrdinal;
    public ActionRequest5(
        SystemId systemId,
         ActionId actionId,
         uint sequence,
         ActionStateEnum state,
         object payload,
         NodeId node,
         IEnumerable<SelectionItem> selections,
         ISelectionResponseCallback selectionCallback,
         IActionRequestCallback actionRequestCallback,
         NodeId sourceNode,
         ActionTypeEnum actionType,
         uint ordinal
        )
    {
        // Assigning through the properties rather than the fields keeps any future setter logic in
        // force during construction too.
        SystemId = systemId;
        ActionId = actionId;
        Sequence = sequence;
        State = state;
        Payload = payload;
        Node = node;
        Selections = selections;
        SelectionCallback = selectionCallback;
        ActionRequestCallback = actionRequestCallback;
        SourceNode = sourceNode;
        ActionType = actionType;
        Ordinal = ordinal;
    }
    public SystemId SystemId { get => mSystemId; set => mSystemId = value; }
    public ActionId ActionId { get => mActionId; set => mActionId = value; }
    public uint Sequence { get => mSequence; set => mSequence = value; }
    public ActionStateEnum State { get => mState; set => mState = value; }
    public object Payload { get => mPayload; set => mPayload = value; }
    public NodeId Node { get => mNode; set => mNode = value; }
    public IEnumerable<SelectionItem> Selections { get => mSelections; set => mSelections = value; }
    public ISelectionResponseCallback SelectionCallback { get => mSelectionCallback; set => mSelectionCallback = value; }
    public IActionRequestCallback ActionRequestCallback { get => mActionRequestCallback; set => mActionRequestCallback = value; }
    public NodeId SourceNode { get => mSourceNode; set => mSourceNode = value; }
    public ActionTypeEnum ActionType { get => mActionType; set => mActionType = value; }
    public uint Ordinal { get => mOrdinal; set => mOrdinal = value; }

}

// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core): the in-memory node states of an address space.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    public interface ISystemContext
    {
        NamespaceTable NamespaceUris { get; }
    }

    /// <summary>The context in which nodes are built and read: the namespace table.</summary>
    public class SystemContext : ISystemContext
    {
        public SystemContext(NamespaceTable namespaceUris) { NamespaceUris = namespaceUris; }

        public NamespaceTable NamespaceUris { get; set; }
    }

    public interface IReference
    {
        NodeId ReferenceTypeId { get; }
        bool IsInverse { get; }
        ExpandedNodeId TargetId { get; }
    }

    /// <summary>A reference from a node to another.</summary>
    public class NodeStateReference : IReference
    {
        public NodeStateReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetId = targetId;
        }

        public NodeId ReferenceTypeId { get; private set; }
        public bool IsInverse { get; private set; }
        public ExpandedNodeId TargetId { get; private set; }
    }

    /// <summary>A node with its attributes, children and references.</summary>
    public abstract class NodeState
    {
        private readonly List<BaseInstanceState> m_children = new List<BaseInstanceState>();
        private readonly List<IReference> m_references = new List<IReference>();

        protected NodeState(NodeClass nodeClass) { NodeClass = nodeClass; }

        public NodeClass NodeClass { get; private set; }
        public NodeId NodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public LocalizedText Description { get; set; }
        public bool ValidationRequired { get; set; }

        public IList<BaseInstanceState> Children { get { lock (m_children) return m_children.ToList(); } }
        public IList<IReference> References { get { lock (m_references) return m_references.ToList(); } }

        public void AddChild(BaseInstanceState child)
        {
            lock (m_children)
            {
                if (!m_children.Contains(child)) m_children.Add(child);
            }
            child.Parent = this;
        }

        public void RemoveChild(BaseInstanceState child)
        {
            lock (m_children) m_children.Remove(child);
        }

        public BaseInstanceState FindChild(ISystemContext context, QualifiedName browseName)
        {
            lock (m_children) return m_children.FirstOrDefault(c => c.BrowseName == browseName);
        }

        public void AddReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            lock (m_references)
            {
                if (!ReferenceExists(referenceTypeId, isInverse, targetId))
                {
                    m_references.Add(new NodeStateReference(referenceTypeId, isInverse, targetId));
                }
            }
        }

        public bool ReferenceExists(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            lock (m_references)
            {
                return m_references.Any(r => r.ReferenceTypeId == referenceTypeId && r.IsInverse == isInverse && r.TargetId == targetId);
            }
        }

        /// <summary>Finds a method among the children by node id.</summary>
        public MethodState FindMethod(ISystemContext context, NodeId methodId)
        {
            return Children.OfType<MethodState>().FirstOrDefault(m => m.NodeId == methodId);
        }

        /// <summary>Reads one attribute.</summary>
        public virtual ServiceResult ReadAttribute(ISystemContext context, uint attributeId, out object value)
        {
            switch (attributeId)
            {
                case Attributes.NodeId: value = NodeId; return ServiceResult.Good;
                case Attributes.NodeClass: value = (int)NodeClass; return ServiceResult.Good;
                // This stub reads BrowseName and DisplayName as plain strings and NodeClass as an
                // int, and reports Description as an invalid attribute. The SDK returns the
                // QualifiedName, LocalizedText and NodeClass values themselves and supports
                // Description.
                case Attributes.BrowseName: value = BrowseName != null ? BrowseName.ToString() : null; return ServiceResult.Good;
                case Attributes.DisplayName: value = DisplayName != null ? DisplayName.Text : null; return ServiceResult.Good;
                default: value = null; return StatusCodes.BadAttributeIdInvalid;
            }
        }

        /// <summary>Writes one attribute; only the Value of a variable can be written.</summary>
        public virtual ServiceResult WriteAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, DataValue value)
        {
            if (!indexRange.IsEmpty)
            {
                return StatusCodes.BadIndexRangeInvalid;
            }
            return attributeId <= Attributes.ValueRank ? (ServiceResult)StatusCodes.BadWriteNotSupported : StatusCodes.BadAttributeIdInvalid;
        }

        /// <summary>Ends a round of changes; with no subscriptions here nobody is told of them, so there is nothing to do.</summary>
        public void ClearChangeMasks(ISystemContext context, bool includeChildren)
        {
        }

        public override string ToString() { return (BrowseName != null ? BrowseName.Name : null) + " " + NodeId; }
    }

    /// <summary>A node that is an instance of a type: an object, a variable or a method.</summary>
    public abstract class BaseInstanceState : NodeState
    {
        protected BaseInstanceState(NodeClass nodeClass, NodeState parent) : base(nodeClass) { Parent = parent; }

        public NodeState Parent { get; internal set; }
        public NodeId ReferenceTypeId { get; set; }
        public NodeId TypeDefinitionId { get; set; }
        public NodeId ModellingRuleId { get; set; }

        public virtual NodeId GetDefaultTypeDefinitionId(ISystemContext context) { return null; }
    }

    public class BaseObjectState : BaseInstanceState
    {
        public BaseObjectState(NodeState parent) : base(NodeClass.Object, parent) { }

        public override NodeId GetDefaultTypeDefinitionId(ISystemContext context) { return ObjectTypeIds.BaseObjectType; }
    }

    public class FolderState : BaseObjectState
    {
        public FolderState(NodeState parent) : base(parent) { }

        public override NodeId GetDefaultTypeDefinitionId(ISystemContext context) { return ObjectTypeIds.FolderType; }
    }

    /// <summary>A variable: a node with a value.</summary>
    public class BaseVariableState : BaseInstanceState
    {
        private object m_value;

        public BaseVariableState(NodeState parent) : base(NodeClass.Variable, parent) { }

        public object Value
        {
            get { return m_value; }
            set { m_value = value is Variant ? ((Variant)value).Value : value; }
        }

        public NodeId DataType { get; set; }
        public int ValueRank { get; set; } = ValueRanks.Scalar;

        /// <summary>AccessLevels.CurrentRead and/or CurrentWrite; a client write to the value needs CurrentWrite.</summary>
        public byte AccessLevel { get; set; } = AccessLevels.CurrentRead;

        public override NodeId GetDefaultTypeDefinitionId(ISystemContext context) { return VariableTypeIds.BaseDataVariableType; }

        public override ServiceResult ReadAttribute(ISystemContext context, uint attributeId, out object value)
        {
            switch (attributeId)
            {
                case Attributes.Value: value = m_value; return ServiceResult.Good;
                case Attributes.DataType: value = DataType; return ServiceResult.Good;
                case Attributes.ValueRank: value = ValueRank; return ServiceResult.Good;
                default: return base.ReadAttribute(context, attributeId, out value);
            }
        }

        public override ServiceResult WriteAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, DataValue value)
        {
            if (attributeId == Attributes.Value && (AccessLevel & AccessLevels.CurrentWrite) == 0)
            {
                return StatusCodes.BadNotWritable;
            }
            // This stub stores any written value without checking it against DataType or
            // ValueRank, and refuses a write with an index range. The SDK rejects a mismatched
            // type and applies an index range to array values.
            if (attributeId == Attributes.Value && indexRange.IsEmpty)
            {
                Value = value != null ? value.Value : null;
                return ServiceResult.Good;
            }
            return base.WriteAttribute(context, attributeId, indexRange, value);
        }
    }

    public static class AccessLevels
    {
        public const byte CurrentRead = 1;
        public const byte CurrentWrite = 2;
    }

    public delegate ServiceResult GenericMethodCalledEventHandler(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments);

    /// <summary>A method node; OnCallMethod does the work when it is called.</summary>
    public class MethodState : BaseInstanceState
    {
        public MethodState(NodeState parent) : base(NodeClass.Method, parent) { }

        public GenericMethodCalledEventHandler OnCallMethod;

        /// <summary>Calls the handler; a method without one is not implemented.</summary>
        public virtual ServiceResult Call(ISystemContext context, IList<object> inputArguments, IList<object> outputArguments)
        {
            GenericMethodCalledEventHandler handler = OnCallMethod;
            return handler != null ? handler(context, this, inputArguments, outputArguments) : StatusCodes.BadNotImplemented;
        }
    }

    /// <summary>A type node (object, variable, reference or data type).</summary>
    public class BaseTypeState : NodeState
    {
        public BaseTypeState(NodeClass nodeClass) : base(nodeClass) { }
    }

    /// <summary>The shelving state machine of an alarm.</summary>
    public class ShelvedStateMachineState : BaseObjectState
    {
        public ShelvedStateMachineState(NodeState parent) : base(parent) { }

        public MethodState Unshelve { get; set; }
        public MethodState OneShotShelve { get; set; }
        public MethodState TimedShelve { get; set; }
    }

    /// <summary>An alarm condition with its shelving state machine.</summary>
    public class AlarmConditionState : BaseObjectState
    {
        public AlarmConditionState(NodeState parent) : base(parent) { }

        public ShelvedStateMachineState ShelvingState { get; set; }
    }

    public class NodeStateCollection : List<NodeState>
    {
    }

    /// <summary>A dictionary keyed by node id.</summary>
    public class NodeIdDictionary<T> : Dictionary<NodeId, T>
    {
    }
}
